using System.Collections.Generic;
using online.client.bootstrap;

namespace online.common.services.gifting
{
	public interface IGiftingInfo
	{
		IDictionary<long, List<GiftDefTagDTO>> GiftDefTagsByGiftDefId { get; }
		IDictionary<long, GiftDefDTO> GiftDefs { get; }
		IDictionary<long, IGiftItem> GiftItems { get; }
		IDictionary<long, IGiftCardItem> GiftCardItems { get; }
		void LoadInfo();
	}
}
