using TalviNia;

/// <summary>
/// Localisation keys of the slot expansion screen (each key is its own value); AddSlotsDialogBody1 is the
/// localised format of the slot count line. CurrencyType is the token a currency name replaces.
/// </summary>
public static class StandardLocalizationTags
{
	public const string CharacterDesignPluralButtonLabel = "CharacterDesignPluralButtonLabel";
	public const string TalismanDesignPluralButtonLabel = "TalismanDesignPluralButtonLabel";
	public const string AddSlotsDialogBody2Custom = "AddSlotsDialogBody2Custom";
	public const string AddSlotsDialogTitle = "AddSlotsDialogTitle";
	public const string AddSlotsCostMessage = "AddSlotsCostMessage";
	public const string AddSlotsExpansionPurchase = "AddSlotsExpansionPurchase";
	public const string AddSlotsSuccessTitle = "AddSlotsSuccessTitle";
	public const string AddSlotsSuccessMessage = "AddSlotsSuccessMessage";
	public const string AddSlotsFailureTitle = "AddSlotsFailureTitle";
	public const string AddSlotsFailureMessage = "AddSlotsFailureMessage";
	public const string CurrencyType = "CURRENCY_TYPE";

	public static string AddSlotsDialogBody1
	{
		get { return LocManager.Instance.GetLocString("AddSlotsDialogBody1"); }
	}
}
