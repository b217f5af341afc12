/*
 * String constants for daily rewards. OK holds the text SUCCESS rather than OK, and the other five
 * match, by name, the five arrays of DRCacheUpdateData.
 */
namespace online.common.services.dailyrewards
{
	public static class RequestTypes
	{
		public const string OK = "SUCCESS";
		public const string DR_POLICIES = "DrPolicies";
		public const string DR_FRIEND_BONUSES = "DrFriendBonuses";
		public const string DR_DAYOFWEEK = "DrDayOfWeek";
		public const string DR_SEQUENCES = "DrSequences";
		public const string DR_REWARD_TABLE_ENTRIES = "DrRewardTableEntries";
	}
}
