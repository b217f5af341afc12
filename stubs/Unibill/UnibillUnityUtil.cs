// Stand-in for Unibill's UnibillUnityUtil; it holds no state.
public static class UnibillUnityUtil
{
	public static void ResetStaticVariables()
	{
	}
}
