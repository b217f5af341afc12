/*
 * Wraps a gift card and its definition, both fixed at construction; Command can be set later and
 * starts null.
 */
namespace online.common.services.gifting
{
	public class GiftCardItem : IGiftCardItem
	{
		public GiftCardItem(GiftCardDTO giftCard, GiftDefDTO giftDef)
		{
			GiftCard = giftCard;
			GiftDef = giftDef;
		}

		public GiftCardDTO GiftCard { get; private set; }

		public GiftDefDTO GiftDef { get; private set; }

		public IGiftingCommand Command { get; set; }
	}
}
