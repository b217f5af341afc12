// Values of the async PvP client's PlayerLegitimacy.
public static class APVPPlayerLegitimacy
{
	public const string Legitimate = "common_legitimate";
}
