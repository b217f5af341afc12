// Class: TutorialEventTriggers
//
// Ids of the tutorial events the landing screen sends on the first start.
//
public static class TutorialEventTriggers
{
	public const string TS_1000_OnboardingStartScreen = "TS_1000_OnboardingStartScreen";
	public const string TS_1002_LaunchGame = "TS_1002_LaunchGame";
	public const string TS_1004_IntroVideoPart1 = "TS_1004_IntroVideoPart1";
}
