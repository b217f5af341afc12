using System;

namespace Lornetro
{
	// How an AI-driven agent plays: its behaviour tree and the odds of each interaction result when it plays itself.
	[Serializable]
	public class SimAIArchitypeDefinition : SimTunableObject
	{
		public string behaviourTree;
		public int[] interactionChances;
		public int[] energyInteractionChances;

		public SimAIArchitypeDefinition() : base(SimDataTypes.AIArchetype)
		{
		}
	}
}
