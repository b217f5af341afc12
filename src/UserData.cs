using System.Collections.Generic;

// Class: UserData
//
// The user's data kept on the device between syncs: the receipts of the purchases the server reported.
//
public static class UserData
{
	public static List<string> receipts;
}
