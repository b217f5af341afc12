// Class: AppStates
//
// App states (see AppState) of the screens that name theirs here.
//
public static class AppStates
{
	public const string Loading = Res.Strings.AppState.Loading;
	public const string PVP_GUARD = "PVPGuard";
}
