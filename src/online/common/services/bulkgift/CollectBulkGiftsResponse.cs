/*
 * Collected bulk gifts alongside one item transaction output.
 */
using online.common.services.itemtx;

namespace online.common.services.bulkgift
{
	public class CollectBulkGiftsResponse
	{
		public BulkGiftDTO[] gifts;
		public ItemTxResponse.TxOutputDTO txOutput;
	}
}
