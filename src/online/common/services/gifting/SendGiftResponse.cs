/*
 * Holds the per-gift and per-card send results, the item transaction output, and the next allowed
 * send time.
 */
using System;
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class SendGiftResponse
	{
		public GiftResultDTO[] giftResults;
		public GiftResultDTO[] giftCardResults;
		public ItemTxResponse.TxOutputDTO txOutput;
		public DateTime? nextSendAllowed;
	}
}
