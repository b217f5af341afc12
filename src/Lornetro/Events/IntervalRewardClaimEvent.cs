/*
 * Carries which interval reward was claimed; readonly, fixed at construction.
 */
namespace Lornetro.Events
{
	public partial class IntervalRewardClaimEvent
	{
		public readonly IntervalRewardType rewardType;
	}
}
