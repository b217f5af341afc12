/// <summary>
/// Reset by DordaLiaReset when the game restarts in place; it keeps no static state to clear.
/// </summary>
public static class Math3d
{
	public static void ResetStaticVariables()
	{
	}
}
