/*
 * Names the interval reward of this first interaction; set at construction.
 */
namespace Lornetro.Events
{
	public partial class IntervalRewardFirstInteractionEvent
	{
		public readonly IntervalRewardType rewardType;
	}
}
