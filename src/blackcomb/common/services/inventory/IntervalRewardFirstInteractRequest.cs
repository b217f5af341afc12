/*
 * Authenticated POST marking the first interaction with the interval reward of that type.
 */
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombIntervalRewardFirstInteract", "POST")]
	public class IntervalRewardFirstInteractRequest
	{
		public int rewardType { get; set; }
	}
}
