/*
 * One gift to a user, or a gift request when isRequest is set, with a message and metadata.
 */
namespace online.common.services.gifting
{
	public class SendGiftDTO
	{
		public long giftDef_id;
		public long to_user_id;
		public bool isRequest;
		public string message;
		public string meta;
	}
}
