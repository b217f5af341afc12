using blackcomb.common.services.inventory;

/// <summary>
/// The item slots by what they hold.
/// </summary>
public static class ItemSlot
{
	public enum Ids : long
	{
		Talisman_Unassigned = SlotId.TALISMAN_INVENTORY,
	}
}
