// Names of screens as the screen manager knows them (a screen shown by type is named after its type).
public static class ScreenKeys
{
	public const string LOADING_OVERLAY_SCREEN_KEY = ScreenManager.LoadingScreenOverlayKey;
	public const string CURRENCY_BAR = "CurrencyOverlayScreen";
	public const string CURRENCY_BAR_HOME = CURRENCY_BAR;
	public const string CURRENCY_BAR_TR = CURRENCY_BAR;
}
