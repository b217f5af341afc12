/*
 * Shared daily reward fields plus a PurchaseResult for the ad.
 */
using online.common.services.iap;

namespace online.common.services.dailyrewards
{
	public class RepairStreakByWatchAdResponse : DailyRewardsBaseResponse
	{
		public PurchaseResult purchase;
	}
}
