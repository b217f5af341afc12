using blackcomb.common.versioning;

// Class: StopAllConnections
//
// Key of the player rank data the end of battle screens read.
//
public static class StopAllConnections
{
	public const string REASON_ID = DataVersionKeys.PlayerXpVersion;
}
