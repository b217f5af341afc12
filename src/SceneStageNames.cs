// Class: SceneStageNames
//
// Scenes a battle is played in.
//
public static class SceneStageNames
{
	public const string APVP_ARENA = "APVPArena";
}
