using System.Collections.Generic;

namespace online.common.services.gifting
{
	/// <summary>
	/// A received gift as shown to the player: the gift, its definition, its sender, and the gifts
	/// that may be sent back for it.
	/// </summary>
	public class GiftItem : IGiftItem
	{
		public GiftItem(GiftInstanceDTO gift, GiftDefDTO giftDef, UserInfo sender, List<long> giftBacks)
		{
			Gift = gift;
			GiftDef = giftDef;
			Sender = sender;
			GiftBacks = giftBacks ?? new List<long>();
		}

		public GiftInstanceDTO Gift { get; private set; }

		public GiftDefDTO GiftDef { get; private set; }

		public UserInfo Sender { get; private set; }

		public List<long> GiftBacks { get; private set; }

		public int SelectedGiftBackIndex { get; set; }

		public IGiftingCommand Command { get; set; }
	}
}
