/// <summary>
/// Names of the asset bundles that the client treats specially.
/// </summary>
public static class BACaseAssets
{
	public const string BASE_BUNDLE_NAME = "base";
}
