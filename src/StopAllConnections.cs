// Class: StopAllConnections
//
// A hidden name the end of battle screens use (the loot popup's owner, the player rank data's version): its key.
//
public static class StopAllConnections
{
	public const string REASON_ID = "REASON_ID";
}
