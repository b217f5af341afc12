/*
 * Adds a public rewardType field of Lornetro's IntervalRewardType to this class.
 */
using Lornetro;

public partial class InfoDisplayLootRewards
{
	public IntervalRewardType rewardType;
}
