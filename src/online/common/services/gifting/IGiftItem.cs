/*
 * What a received gift exposes: its instance, its list of gift backs, a settable selected index,
 * and a settable command.
 */
using System.Collections.Generic;
using online.client.bootstrap;

namespace online.common.services.gifting
{
	public interface IGiftItem
	{
		GiftInstanceDTO Gift { get; }
		List<long> GiftBacks { get; }
		int SelectedGiftBackIndex { get; set; }
		IGiftingCommand Command { get; set; }
	}
}
