/*
 * Fields shared by daily reward replies: transaction outputs, user state, optional reward entry
 * id.
 */
using online.common.services.itemtx;

namespace online.common.services.dailyrewards
{
	public class DailyRewardsBaseResponse
	{
		public ItemTxResponse.TxOutputDTO[] txOutputs;
		public DRUserStateDTO userState;
		public long? drRewardTableEntryId;
	}
}
