/*
 * Refreshed gifting state: gift instances, gift cards, sender user info, and the next allowed send
 * time, which may be null.
 */
using System;
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class RefreshGiftingSystemResponse
	{
		public GiftInstanceDTO[] giftInstances;
		public GiftCardDTO[] giftCards;
		public online.common.services.UserInfo[] giftSenders;
		public DateTime? nextSendAllowed;
	}
}
