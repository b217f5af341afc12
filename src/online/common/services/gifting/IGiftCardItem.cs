using online.client.bootstrap;

namespace online.common.services.gifting
{
	public interface IGiftCardItem
	{
		GiftCardDTO GiftCard { get; }
		GiftDefDTO GiftDef { get; }
		IGiftingCommand Command { get; set; }
	}
}
