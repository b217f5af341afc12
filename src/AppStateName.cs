// Class: AppStateName
//
// Names of the app states the tutorial waits for and enters.
//
public static class AppStateName
{
	public const string BATTLE = "Gameplay";
	public const string BATTLE_TUTORIAL = "BattleTutorial";
	public const string TUTORIAL = "Tutorial";
}
