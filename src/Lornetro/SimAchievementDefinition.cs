/*
 * Achievement tuning row tying a questId to Android, Android debug and iOS identifier strings.
 */
using TalviNia;
using System;

namespace Lornetro
{
	[Serializable]
	public class SimAchievementDefinition : SimTunableObject
	{
		public int questId;
		public string androidId;
		public string androidDebugId;
		public string iOSId;
		
		public SimAchievementDefinition() : base (SimDataTypes.Achievements) {}
	}
}
