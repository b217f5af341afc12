// Banner types a virtual-currency pack's metadata can name ("BannerType"); other values are shown as localisation keys.
public static class VCPackViewHandler
{
	public const string BANNER_TYPE_FEATURE = "FEATURE";
	public const string BANNER_TYPE_SAVE = "SAVE";
}
