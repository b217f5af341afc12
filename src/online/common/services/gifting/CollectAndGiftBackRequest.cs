/*
 * Authenticated POST collecting gift instances by id and sending gifts in one call.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/collectAndGiftBack", "POST")]
	[RhAuthenticated]
	public class CollectAndGiftBackRequest
	{
		public long[] giftInstanceIds;
		public SendGiftDTO[] giftsToSend;
	}
}
