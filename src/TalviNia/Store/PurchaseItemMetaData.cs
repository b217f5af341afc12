namespace TalviNia.Store
{
	// Keys of a purchase item's meta data.
	public static class PurchaseItemMetaData
	{
		public const string KEY_AVAILABLITY = "availability";
		public const string KEY_UTC_TRUE_STAMP = "utcTrueStamp";
	}
}
