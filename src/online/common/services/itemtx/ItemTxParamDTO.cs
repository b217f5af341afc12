/*
 * One parameter of an item transaction: an input item definition and an optional slot, plus output
 * changes to quantity and level.
 */
namespace online.common.services.itemtx
{
	public class ItemTxParamDTO
	{
		public long id;
		public long itemTx_id;
		public long in_ItemDef_id;
		public long? in_ItemSlot_id;
		public int outChangeQuantity;
		public int outChangeLevel;
		public string meta;
	}
}
