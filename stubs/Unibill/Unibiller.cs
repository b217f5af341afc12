// Stand-in for Unibill's Unibiller, the billing front: it holds no purchase, so nothing is ever paid for.
public static class Unibiller
{
	public static void ResetStaticVariables()
	{
	}
}
