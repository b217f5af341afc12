/// <summary>
/// The kinds of items a sell list shows (SellItemsScrollableList.Configure's itemType).
/// </summary>
public static class SimData
{
	public const string SC = "character";
	public const string tal = "talisman";
	public const string e = "echo";
	public const string r = "rune";
}
