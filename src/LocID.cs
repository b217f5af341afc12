// Class: LocID
//
// Keys of the localised strings the boot code asks LocManager for.
//
public static class LocID
{
	public const string GLOBAL_OK = "GLOBAL_OK";
	public const string LOC_REFRESH_SCREEN_TITLE = "LOC_REFRESH_SCREEN_TITLE";
}
