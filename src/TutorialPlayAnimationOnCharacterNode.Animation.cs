public partial class TutorialPlayAnimationOnCharacterNode
{
	/// <summary>
	/// The ability animation the node plays on the character.
	/// </summary>
	public CharacterAnimator.AbilityAnimation animation;
}
