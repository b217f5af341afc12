/*
 * One weekday's entry of a policy, with an optional item transaction id.
 */
namespace online.common.services.dailyrewards
{
	public class DRDayOfWeekDTO
	{
		public long id;
		public long policy_id;
		public int dayOfWeek;
		public long? itemTx_id;
	}
}
