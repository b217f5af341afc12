/*
 * A user's gift card: its definition, its quantity, its metadata and an optional expiry.
 */
using System;

namespace online.common.services.gifting
{
	public class GiftCardDTO
	{
		public long id;
		public long giftDef_id;
		public long user_id;
		public int quantity;
		public string meta;
		public DateTime? expiresOn;
	}
}
