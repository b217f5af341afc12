/*
 * Sends a held gift card to a user, with a message and metadata.
 */
namespace online.common.services.gifting
{
	public class SendGiftCardDTO
	{
		public long user_id;
		public long giftCard_id;
		public string message;
		public string meta;
	}
}
