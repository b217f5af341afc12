/*
 * A command of type MergeStack that moves quantityToMove of one item definition from one instance
 * onto another instance in a given slot.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandMergeStack : ItemTxCommand
	{
		public override string Type
		{
			get { return "MergeStack"; }
		}

		public long takeFromItemInstanceId { get; set; }
		public long addToItemInstanceId { get; set; }
		public long addToSlot { get; set; }
		public int quantityToMove { get; set; }
		public long itemDefId { get; set; }
	}
}
