using System;

namespace Lornetro
{
	// A mission: a challenge with a goal and a reward, shown in its group in order.
	[Serializable]
	public class SimMissionChallengesDefinition : SimTunableObject
	{
		public string challengeType;
		public string challengeGoal;
		public string reward;
		public string group;
		public int order;

		public SimMissionChallengesDefinition() : base(SimDataTypes.MissionChallenge)
		{
		}
	}
}
