// Class: SceneIDs
//
// Names of the scenes the game loads.
//
public static class SceneIDs
{
	public const string GAMEPLAY_SCENE = "Gameplay";
}
