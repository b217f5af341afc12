/// <summary>
/// Where the client keeps asset bundle files: the folder under the persistent data path, which is also the part
/// of an asset's manifest path that precedes its resources path.
/// </summary>
public static class BACaseClient
{
	public const string ASSET_REL_PATH = "/Resources/";
}
