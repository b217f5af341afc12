namespace Lornetro
{
	/// <summary>
	/// Interval (S15) rewards; the int value is the id of the SimIntervalRewardDefinition and the
	/// rewardType sent to the server.
	/// </summary>
	public enum IntervalRewardType
	{
		reward_A,
	}
}
