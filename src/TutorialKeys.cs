/// <summary>
/// Tutorial events the inventory sends.
/// </summary>
public static class TutorialKeys
{
	public const string UI_OPEN_TAB = "UIOpenTab";
}
