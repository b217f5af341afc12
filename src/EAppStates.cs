// Class: EAppStates
//
// App states (see AppState) by screen.
//
public static class EAppStates
{
	public const string Gacha = AppState.GACHA;
}
