// Class: AnimationData
//
// Animator states and triggers of the reward chests.
//
public static class AnimationData
{
	public const string k_OPEN = "Open";
	public const string k_ACTIVE = "Active";
	public const string k_UNLOCK = "Unlock";
}
