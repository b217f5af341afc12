using BTree;

namespace Lornetro
{
	/// <summary>
	/// A behaviour tree node run for one sim agent: the agent's id is in the tree's blackboard and the
	/// tree knows its sim manager.
	/// </summary>
	public abstract class SimAgentNode : BehaviourTreeNode
	{
		private static readonly BlackboardKey agentIdKey = new BlackboardKey(BlackSimManager.STRING_KEY__BEHAVIOUR_AGENT_ID);

		public SimAgentNode() : base()
		{
		}

		public SimAgentNode(SimAgentNode node) : base(node)
		{
		}

		protected BlackSimManager GetSimManager(BehaviourTree behaviourTree)
		{
			BlackBehaviourTree blackTree = behaviourTree as BlackBehaviourTree;
			return blackTree != null ? blackTree.simManager : null;
		}

		protected SimPlayerAgent GetSimAgent(BehaviourTree behaviourTree)
		{
			BlackSimManager simManager = GetSimManager(behaviourTree);
			if (simManager == null)
			{
				return null;
			}
			return simManager.GetAgentByID(behaviourTree.GetBlackboardValue<int>(agentIdKey));
		}
	}
}
