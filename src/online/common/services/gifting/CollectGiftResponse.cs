/*
 * Reports which gift instances were collected and the item transaction output that collecting
 * produced.
 */
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class CollectGiftResponse
	{
		public long[] collectedGiftInstances;
		public ItemTxResponse.TxOutputDTO txOutput;
	}
}
