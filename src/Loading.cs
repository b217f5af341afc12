// Class: Loading
//
// Names used when moving between screens: scenes and screens to load, pools and prefabs to spawn,
// and the loc keys of the popups shown on the way.
//
public static class Loading
{
	public const string SceneLoadingScreen = "SceneLoadingScreen";
	public const string InitialLoadScreen = "InitialLoadScreen";
	public const string HomeScreen = "HomeScreen";
	public const string InventoryScreen = "InventoryScreen";
	public const string GachaScreen = "GachaScreen";
	public const string SacrificeScreen = "SacrificeScreen";
	public const string FragmentInventoryScreen = "FragmentInventoryScreen";
	public const string GetWorldMapScreen = "WorldScreen";
	public const string GetEndlessDungeonScreen = "EndlessDungeonScreen";
	public const string GoToTimeRift = "TimeRiftScreen";

	public const string Resources = "Resources";
	public const string RewardListElement = "RewardListElement";

	public const string Attention = "ID_BC_UI_ATTENTION";
	public const string Back = "ID_BC_UI_BACK";
	public const string Oops = "ID_BC_UI_OOPS";
	public const string NeedMorePowerTo = "ID_BC_UI_NEED_MORE_POWER_TO";
	public const string BraveNewWorldNoPing = "ID_BC_UI_BRAVE_NEW_WORLD_NO_PING";
	public const string UnlockTimeRifts = "ID_BC_UI_UNLOCK_TIME_RIFTS";
	public const string TimeRiftClosed = "ID_BC_UI_TIME_RIFT_CLOSED";
}
