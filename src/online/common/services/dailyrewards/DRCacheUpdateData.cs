/*
 * Daily reward tables sent inside StartDailyRewardsResponse: policies, friend bonuses, weekday and
 * sequence data, and reward table entries.
 */
using online.common.services.rewardtable;

namespace online.common.services.dailyrewards
{
	public class DRCacheUpdateData
	{
		public DRPolicyDTO[] policies;
		public DRFriendBonusDTO[] friendBonuses;
		public DRDayOfWeekDTO[] dayOfWeekData;
		public DRSequenceDTO[] sequenceData;
		public RewardTableEntryDTO[] rewardTableEntries;
	}
}
