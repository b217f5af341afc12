/*
 * Everything gifting starts with: gift definitions, their tags and gift-back pairs, plus gift
 * instances, gift cards, senders and the next allowed send time, which may be null.
 */
using System;
using online.common.services.itemtx;

namespace online.common.services.gifting
{
	public class StartGiftingSystemResponse
	{
		public GiftDefDTO[] giftDefs;
		public GiftDefTagDTO[] giftDefTags;
		public GiftInstanceDTO[] giftInstances;
		public GiftCardDTO[] giftCards;
		public online.common.services.UserInfo[] giftSenders;
		public GiftBackDTO[] giftBacks;
		public DateTime? nextSendAllowed;
	}
}
