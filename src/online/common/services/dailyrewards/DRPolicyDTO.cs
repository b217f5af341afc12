/*
 * A daily reward policy: name, maximum streak, optional streak repair transaction.
 */
namespace online.common.services.dailyrewards
{
	public class DRPolicyDTO
	{
		public long id;
		public string name;
		public int maxStreak;
		public long? repairStreak_itemTx_id;
	}
}
