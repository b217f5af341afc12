/*
 * One gift between a sender and a receiver, or a gift request when isRequest is set, with a
 * message, metadata, and optional sent and expiry times.
 */
using System;

namespace online.common.services.gifting
{
	public class GiftInstanceDTO
	{
		public long id;
		public long giftDef_id;
		public long sender_user_id;
		public long receiver_user_id;
		public bool isRequest;
		public string message;
		public string meta;
		public DateTime? sentOn;
		public DateTime? expiresOn;
	}
}
