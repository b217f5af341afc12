/*
 * Result holds an ItemTxResultCodes value; Output carries the transaction, with error text and
 * challenge state alongside.
 */
using blackcomb.common.services.challenges;
using online.common.services.itemtx;

namespace blackcomb.common.services.inventory
{
	public class BlackcombItemTxUpdateResponse
	{
		public string Result { get; set; }

		public ItemTxResponse.TxOutputDTO Output { get; set; }

		public string ErrorString { get; set; }

		public FetchChallengeResponse ChallengeResponse { get; set; }
	}
}
