/*
 * Schedules an item transaction for an item definition every intervalSeconds, with a level, caps,
 * a version and metadata.
 */
namespace online.common.services.itemtx
{
	public class ItemTxScheduleDefDTO
	{
		public long id;
		public long itemDef_id;
		public long itemTx_id;
		public int level;
		public int intervalSeconds;
		public int maxQuantity;
		public int? storageMaxCapcity;
		public int version;
		public string meta;
	}
}
