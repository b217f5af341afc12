/*
 * A command of type SellItem that names an item instance, its definition, quantity and level, and
 * a roll sequence.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandSellItem : ItemTxCommand
	{
		public override string Type
		{
			get { return "SellItem"; }
		}

		public long ItemInstanceId { get; set; }
		public long ItemDefId { get; set; }
		public long Quantity { get; set; }
		public int Level { get; set; }
		public int RollSequence { get; set; }
	}
}
