/*
 * Authenticated POST claiming fragments of the given item def.
 */
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombFragmentClaim", "POST")]
	public class BlackcombFragmentClaimRequest
	{
		public long fragmentDefId { get; set; }
	}
}
