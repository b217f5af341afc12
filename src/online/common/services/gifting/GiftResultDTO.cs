/*
 * Result of one send: the outcome, the gift definition, the recipient, and a gift instance id that
 * may be null.
 */
namespace online.common.services.gifting
{
	public class GiftResultDTO
	{
		public GiftResult result;
		public long giftDef_id;
		public long to_user_id;
		public long? giftInstance_id;
	}
}
