/*
 * Adds a public rewardType field of IntervalRewardType to this class.
 */
using Lornetro;

public partial class IntervalRewardObject
{
	public IntervalRewardType rewardType;
}
