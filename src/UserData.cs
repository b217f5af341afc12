using System.Collections.Generic;
using common.x.tinyjson;

// Class: UserData
//
// The user's data kept on the device between syncs: the receipts of the purchases the server reported.
//
public static class UserData
{
	public static List<string> receipts;

	// The user data to apply on the server after a data sync: the receipts, as JSON.
	public static string GetUpdatedScript()
	{
		return receipts == null ? string.Empty : JSON.Dump(receipts, EncodeOptions.NoTypeHints);
	}
}
