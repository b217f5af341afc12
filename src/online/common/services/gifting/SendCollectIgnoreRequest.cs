/*
 * Batches gifting actions into one POST: ignore, send gifts and gift cards, collect, collect and
 * send back, consume gift requests, and reply to them.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/batch", "POST")]
	[RhAuthenticated]
	public class SendCollectIgnoreRequest
	{
		public long[] giftInstancesToIgnore;
		public SendGiftDTO[] sendGifts;
		public SendGiftCardDTO[] sendGiftCards;
		public long[] giftInstancesToCollect;
		public long[] giftInstancesToCollectAndSendBack;
		public SendGiftDTO[] giftsToSendBack;
		public long[] giftRequestIdsToConsume;
		public SendGiftDTO[] giftRequestReplies;
	}
}
