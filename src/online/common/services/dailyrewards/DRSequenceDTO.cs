/*
 * One reward step of a policy's streak sequence, with a version and meta, pointing at an optional
 * reward table or item transaction.
 */
namespace online.common.services.dailyrewards
{
	public class DRSequenceDTO
	{
		public long id;
		public long policy_id;
		public int streakSequence;
		public int rewardNumber;
		public int version;
		public long? rewardTable_id;
		public long? reward_itemTx_id;
		public string meta;
	}
}
