/*
 * One change to an item instance: its ids, its slot and sequence, quantity and level deltas, and
 * an attached instance.
 */
namespace online.common.services.itemtx
{
	public class ItemDelta
	{
		public long itemInstance_id;
		public long itemDef_id;
		public long? itemSlot_id;
		public long itemSlotSequence;
		public int quantityDelta;
		public int levelDelta;
		public ItemInstanceDTO itemInstance;
	}
}
