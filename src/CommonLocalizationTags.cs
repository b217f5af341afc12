/// <summary>
/// Localisation keys of the common popups (each key is its own value).
/// </summary>
public static class CommonLocalizationTags
{
	public const string PopupCheckBalanceTitle = "PopupCheckBalanceTitle";
	public const string PopupBuyMoreButton = "PopupBuyMoreButton";
	public const string AreYouSureTitle = "AreYouSureTitle";
	public const string BuyItButton = "BuyItButton";
}
