using System;

namespace Lornetro
{
	// A reward that accrues over time: one every intervalDuration seconds, up to accrualMax unclaimed.
	[Serializable]
	public class SimIntervalRewardDefinition : SimTunableObject
	{
		public long intervalDuration;
		public int accrualMax;
		public string rewardData;
		public string meta;

		public SimIntervalRewardDefinition() : base(SimDataTypes.IntervalReward)
		{
		}
	}
}
