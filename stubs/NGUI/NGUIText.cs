// Stand-in for NGUI's NGUIText: only its text alignment values.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	public static void ResetStaticVariables()
	{
	}
}
