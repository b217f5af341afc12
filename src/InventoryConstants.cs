/// <summary>
/// Values the inventory tools share.
/// </summary>
public static class InventoryConstants
{
	public const int FirstDataVersion = 1;
}
