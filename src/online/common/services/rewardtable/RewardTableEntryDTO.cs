/*
 * One weighted entry of a reward table: an item definition and its quantity.
 */
namespace online.common.services.rewardtable
{
	public class RewardTableEntryDTO
	{
		public long id;
		public long rewardTable_id;
		public long itemDef_id;
		public int quantity;
		public int weight;
	}
}
