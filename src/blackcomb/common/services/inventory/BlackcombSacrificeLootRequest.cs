/*
 * Authenticated POST asking again for a sacrifice's loot by its saved hash.
 */
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombSacrificeLoot", "POST")]
	public class BlackcombSacrificeLootRequest
	{
		public ulong requestHash { get; set; }
	}
}
