/*
 * Gives the local player's own item DTO the IItemDataProvider view, passing each property straight
 * to the matching DTO field. Writes go into the wrapped DTO, so anything else holding it sees
 * them; IsLocal is the one value not taken from the DTO.
 */
using online.common.services.itemtx;

namespace blackcomb.common
{
	/// <summary>
	/// An item of the local player's own inventory, seen through IItemDataProvider.
	/// </summary>
	public class ItemInstanceWrapper : IItemDataProvider
	{
		public readonly ItemInstanceDTO itemInstance;

		public ItemInstanceWrapper(ItemInstanceDTO itemInstance)
		{
			this.itemInstance = itemInstance;
		}

		public long Id
		{
			get { return itemInstance.id; }
			set { itemInstance.id = value; }
		}

		public int Level
		{
			get { return itemInstance.level; }
			set { itemInstance.level = value; }
		}

		public int Quantity
		{
			get { return itemInstance.quantity; }
			set { itemInstance.quantity = value; }
		}

		public long ItemDef_Id
		{
			get { return itemInstance.itemDef_id; }
			set { itemInstance.itemDef_id = value; }
		}

		public long ItemSlot_Sequence
		{
			get { return itemInstance.itemSlotSequence; }
			set { itemInstance.itemSlotSequence = value; }
		}

		public long? ItemSlot_Id
		{
			get { return itemInstance.itemSlot_id; }
			set { itemInstance.itemSlot_id = value; }
		}

		public bool IsDestroyed
		{
			get { return itemInstance.isDestroyed; }
			set { itemInstance.isDestroyed = value; }
		}

		public string Meta
		{
			get { return itemInstance.meta; }
			set { itemInstance.meta = value; }
		}

		public bool IsLocal
		{
			// True marks the local inventory, against InventoryItemSummaryWrapper's false.
			get { return true; }
		}
	}
}
