/*
 * Authenticated POST claiming the interval reward of the given type, with the tutorial state sent
 * along.
 */
using blackcomb.common.services.tutorial;
using online.common;

namespace blackcomb.common.services.inventory
{
	[RhAuthenticated]
	[RhRoute("/blackcombIntervalRewardClaim", "POST")]
	public class BlackcombIntervalRewardClaimRequest
	{
		public int rewardType { get; set; }

		public BlackcombTutorialDTO tutorialDto { get; set; }
	}
}
