/*
 * An item definition: its texts and metadata, quantity and level bounds, an optional stack limit,
 * and consumable, stackable and slot-required flags; only maxQuantity is not nullable.
 */
namespace online.common.services.itemtx
{
	public class ItemDefDTO
	{
		public long id;
		public string name;
		public string description;
		public string meta;
		public int? minQuantity;
		public int maxQuantity;
		public int? minLevel;
		public int? maxLevel;
		public int? stackLimit;
		public bool isConsumable;
		public bool isStackable;
		public bool isSlotRequired;
	}
}
