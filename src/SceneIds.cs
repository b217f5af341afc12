// Names of the scenes the battle retry screen moves between.
public static class SceneIds
{
    public const string BATTLERETRY = "BattleRetry";
    public const string BATTLETEAMSELECTION = "BattleTeamSelection";
    public const string STORY = "Story";
    public const string WORLD = "World";
    public const string HOME = "Home";
    public const string INVENTORY = "Inventory";
}
