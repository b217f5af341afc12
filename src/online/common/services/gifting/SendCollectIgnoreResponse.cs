/*
 * Holds one result per batch action; consumed requests reuse the collect response type, and
 * request replies reuse the send response type.
 */
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class SendCollectIgnoreResponse
	{
		public IgnoreGiftResponse ignoreGiftResponse;
		public SendGiftResponse sendGiftResponse;
		public CollectGiftResponse collectGiftResponse;
		public CollectAndGiftBackResponse collectAndGiftBackResponse;
		public CollectGiftResponse consumedGiftRequests;
		public SendGiftResponse giftRequestRepliesResponse;
	}
}
