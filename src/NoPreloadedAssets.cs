/// <summary>
/// For development and tests: set doNotPreload so that the scriptable object database does not preload every
/// asset at start-up.
/// </summary>
public static class NoPreloadedAssets
{
	public static bool doNotPreload;
}
