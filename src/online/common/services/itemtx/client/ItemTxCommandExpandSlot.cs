/*
 * A command of type ExpandSlot that names the slot, the item definition paid with, the current
 * expansion limit and an expansion item instance.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandExpandSlot : ItemTxCommand
	{
		public override string Type
		{
			get { return "ExpandSlot"; }
		}

		public long SlotId { get; set; }
		public long PayItemDefId { get; set; }
		public long CurrentExpansionLimit { get; set; }
		public long ExpansionItemInstanceId { get; set; }
	}
}
