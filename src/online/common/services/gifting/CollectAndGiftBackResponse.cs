/*
 * Pairs the result of collecting gifts with the result of sending gifts back for them.
 */
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class CollectAndGiftBackResponse
	{
		public CollectGiftResponse collectionResponse;
		public SendGiftResponse sendResponse;
	}
}
