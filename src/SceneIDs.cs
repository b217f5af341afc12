// Class: SceneIDs
//
// Names of the scenes the game loads.
//
public static class SceneIDs
{
	public const string GAMEPLAY_SCENE = "Gameplay";
	public const string BATTLERETRY = "BattleRetry";
	public const string BATTLETEAMSELECTION = "BattleTeamSelection";
	public const string STORY = "Story";
	public const string WORLD = "World";
	public const string HOME = "Home";
	public const string INVENTORY = "Inventory";
}
