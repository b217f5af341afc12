/*
 * Bonus row for a friend-count range from minFriends to maxFriends, with an optional itemTx_id.
 */
namespace online.common.services.rewardtable
{
	public class DRFriendBonusDTO
	{
		public long id;
		public long policy_id;
		public int version;
		public int minFriends;
		public int maxFriends;
		public long? itemTx_id;
	}
}
