/*
 * Adds nothing to the shared daily reward response fields.
 */
namespace online.common.services.dailyrewards
{
	public class RepairStreakByItemTxResponse : DailyRewardsBaseResponse
	{
	}
}
