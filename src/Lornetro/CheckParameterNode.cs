/*
 * Condition node that passes or fails on agent state. When isChanneling is false it always
 * completes. When it is true, it completes only while the agent's isChanneling flag is set.
 */
using BTree;

namespace Lornetro
{
	public class CheckParameterNode : SimAgentNode
	{
		public bool isChanneling;
		
		public CheckParameterNode() 
            : base()
		{

		}

        public CheckParameterNode(CheckParameterNode node)
            : base(node)
        {
			isChanneling = node.isChanneling;
        }
		
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			
			if (isChanneling)
			{
				if (agent.isChanneling)
				{
					return STATUS.STATE_COMPLETE;
				}
				return STATUS.STATE_FAILED;
			}
			return STATUS.STATE_COMPLETE;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckParameterNode( this );
		}
	}
}
