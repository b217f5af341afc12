/*
 * Carries the claimed reward's type; readonly, so set only at construction.
 */
namespace Lornetro.Events
{
	public partial class EventRewardClaimEvent
	{
		public readonly EventRewardType rewardType;
	}
}
