// Stand-in for EasyTouch's VirtualScreen; it holds no state.
public static class VirtualScreen
{
	public static void ResetStaticVariables()
	{
	}
}
