/*
 * Outcome of redeeming a key: a Result code, the item transaction's output and the list of
 * redemptions.
 */
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	public class RedeemProductKeyResponse
	{
		public enum Result
		{
			/// <summary>
			/// Undefined is value zero, so a result that was never set reads as Undefined.
			/// </summary>
			Undefined,
			Success,
			Failure_KeyUnknown,
			Failure_KeyInUse,
			Failure_KeyExpired
		}

		public Result result;
		public ItemTxResponse.TxOutputDTO itemTxOutput;
		public ProductKeyRedemption[] productKeyRedemptions;
	}
}
