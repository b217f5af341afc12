/*
 * A command of type MoveItemToSlotAndSequence that puts one item instance at a slot id and a
 * sequence position.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandMoveItemToSlotAndSequence : ItemTxCommand
	{
		public override string Type
		{
			get { return "MoveItemToSlotAndSequence"; }
		}

		public long ItemInstanceId { get; set; }
		public long SlotId { get; set; }
		public long SlotSequence { get; set; }
	}
}
