namespace TalviNia
{
	// Settings shared by the store's popups and the settings: the culture dates are stored in, and localisation keys.
	public static class Constants
	{
		public const string CULTUREINFO = "en-US";

		public static class Locale
		{
			public const string ERROR_PURCHASE_CANCELLED_UNKNOWN_TITLE = "ERROR_PURCHASE_CANCELLED_UNKNOWN_TITLE";
			public const string ERROR_PURCHASE_CANCELLED_UNKNOWN_DESCRIPTION = "ERROR_PURCHASE_CANCELLED_UNKNOWN_DESCRIPTION";
			public const string ERROR_PURCHASE_FAILED_TITLE = "ERROR_PURCHASE_FAILED_TITLE";
			public const string ERROR_PURCHASE_FAILED_DESCRIPTION = "ERROR_PURCHASE_FAILED_DESCRIPTION";
			public const string PURCHASECANCELLED_TITLE_1 = "PURCHASECANCELLED_TITLE_1";
			public const string PURCHASECANCELLED_SUBTITLE_1 = "PURCHASECANCELLED_SUBTITLE_1";
		}
	}
}
