// Class: LocKeys
//
// Loc keys of the connection and new-build popups.
//
public static class LocKeys
{
	public const string General_NewBuild = "ID_BC_UI_GENERAL_NEW_BUILD";
	public const string General_RestartBody = "ID_BC_UI_GENERAL_RESTART_BODY";
	public const string General_ConnectionError = "ID_BC_UI_GENERAL_CONNECTION_ERROR";
}
