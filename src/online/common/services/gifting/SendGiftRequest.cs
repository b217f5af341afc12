/*
 * Sends gifts and gift cards together in one POST to the gifting send route.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/send", "POST")]
	[RhAuthenticated]
	public class SendGiftRequest
	{
		public SendGiftDTO[] gifts;
		public SendGiftCardDTO[] giftCards;
	}
}
