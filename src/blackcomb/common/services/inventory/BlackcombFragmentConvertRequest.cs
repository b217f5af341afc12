/*
 * Authenticated POST converting fragments of the given item def.
 */
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombFragmentConvert", "POST")]
	public class BlackcombFragmentConvertRequest
	{
		public long fragmentDefId { get; set; }
	}
}
