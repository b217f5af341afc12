/*
 * Gives this partial class a public rewardType field of IntervalRewardType.
 */
using Lornetro;

public partial class IntervalRewardButton
{
	public IntervalRewardType rewardType;
}
