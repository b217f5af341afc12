using System;

namespace Lornetro
{
	// A behaviour tree (AI or automated test) by name, with its serialised graph.
	[Serializable]
	public class SimBehaviourTreeDefinition : SimTunableObject
	{
		public string treeData;

		public SimBehaviourTreeDefinition() : base(SimDataTypes.BehaviourTree)
		{
		}
	}
}
