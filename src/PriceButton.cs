/// <summary>
/// Tokens of price texts that the costs replace.
/// </summary>
public static class PriceButton
{
	public const string TAG_COST1 = "COST1";
}
