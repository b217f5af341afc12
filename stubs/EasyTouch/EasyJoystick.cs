// Stand-in for EasyTouch's EasyJoystick; it holds no state.
public static class EasyJoystick
{
	public static void ResetStaticVariables()
	{
	}
}
