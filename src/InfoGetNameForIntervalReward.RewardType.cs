/*
 * Adds a public IntervalRewardType field, rewardType, to this partial class.
 */
using Lornetro;

public partial class InfoGetNameForIntervalReward
{
	public IntervalRewardType rewardType;
}
