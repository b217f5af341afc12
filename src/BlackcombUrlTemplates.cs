using online.client.services.itemtx;

/// <summary>
/// URL formats and storage keys of the game's server, CDN and caches.
/// </summary>
public static class BlackcombUrlTemplates
{
	// {0}: a CDN address from the health check.
	public const string ASSET_BUNDLE_CDN = "{0}/assetbundles";

	// {0}: the server URL, used when the health check names no CDN.
	public const string ASSET_BUNDLE = "{0}/cdn/assetbundles";

	// {0}: the server URL.
	public const string ASSET_MANIFEST = "{0}/cdn";

	public const string DATA_VERSIONS = "DataVersions";

	public const string DEPOT_CODE_ASSET = "depotcode";

	public const string ITEMINSTANCE_CACHE = ItemTxClientCacheKeys.ITEMINSTANCE;

	public const string ITEMINSTANCE_VERSION = ItemTxClientCacheKeys.ITEMINSTANCE + "Version";

	public const string USER_ID_PLAYERPREF_KEY = "userId";
}
