// Stand-in for EasyTouch's EasyButton; it holds no state.
public static class EasyButton
{
	public static void ResetStaticVariables()
	{
	}
}
