/*
 * A command of type EvolveItem that names an item instance, an item definition and a slot
 * sequence.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandEvolveItem : ItemTxCommand
	{
		public override string Type
		{
			get { return "EvolveItem"; }
		}

		public long ItemInstanceId { get; set; }
		public long ItemDefId { get; set; }
		public long ItemSlotSequence { get; set; }
	}
}
