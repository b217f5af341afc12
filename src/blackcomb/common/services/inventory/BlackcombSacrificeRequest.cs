using System.Collections.Generic;
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombSacrifice", "POST")]
	public class BlackcombSacrificeRequest
	{
		/// <summary>
		/// Hash the client saved before sending, to ask for the loot again if the answer is lost.
		/// </summary>
		public ulong requestHash { get; set; }

		public List<SacrificeItemRequest> sacrificeItems { get; set; }
	}
}
