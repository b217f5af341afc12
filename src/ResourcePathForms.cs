// Class: ResourcePathForms
//
// Resource paths of the landing screen: its splash images, the small loading prefabs and the intro movie.
//
public static class ResourcePathForms
{
	public const string LandingScreenDefaultSplash = "UI/LandingScreen/SplashDefault";
	public const string LandingScreenJapanSplash = "UI/LandingScreen/SplashJapan";
	public const string SmallLoadPath = "UI/SmallLoad/";
	public const string MovieTutorial01 = "Tutorial01.mp4";
}
