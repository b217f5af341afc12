/*
 * Body of an authenticated POST to /offerPackUpdate, carrying the last offered types.
 */
using online.common;

namespace offerPacks
{
	[RhRoute("/offerPackUpdate", "POST")]
	[RhAuthenticated]
	public class OfferPackUpdateRequest
	{
		public string[] LastOfferedTypes { get; set; }
	}
}
