/*
 * Keeps the app's current state as one static string and tells the tutorial manager when it
 * changes. ChangeAppState skips a value equal to the current one, so the tutorial callback runs
 * only on a real change. ResetStaticVariables sets the state to empty, so the next non-empty state
 * always notifies.
 */
using TalviNia;

public class AppState
{
	public const string ANY = "Any";

	public const string GAMEPLAY_ENTERING = "GameplayEntering";

	public const string GAMEPLAY = "Gameplay";

	public const string HOME = "Home";

	public const string WORLD = "World";

	public const string INVENTORY = "Inventory";

	public const string STORY = "Story";

	public const string GACHA = "Gacha";

	public const string APVP = "APVP";

	public const string APVPGAMEPLAY = "APVPGameplay";

	public const string GAMESTART = "GameStart";

	public static void ResetStaticVariables()
	{
		AppState.currentAppState = string.Empty;
	}

	public static void ChangeAppState(string appState)
	{
		if (appState == AppState.currentAppState)
		{
			return;
		}
		AppState.currentAppState = appState;
		BlackcombServiceLocator.Get<BlackcombTutorialManager>().OnAppStateChange(appState, false);
	}

	public static bool IsInGameplay()
	{
		// Compares ordinally, and counts the entering state and the async PVP gameplay state as
		// gameplay too.
		return string.CompareOrdinal(AppState.currentAppState, AppState.GAMEPLAY) == 0 || string.CompareOrdinal(AppState.currentAppState, AppState.APVPGAMEPLAY) == 0 || string.CompareOrdinal(AppState.currentAppState, AppState.GAMEPLAY_ENTERING) == 0;
	}

	public static string currentAppState;

	public static class APP_STATE
	{
		public const string PVP = AppState.APVP;
	}
}
