/*
 * Condition node that completes only when the tree's agent has a current action and that action
 * reports that it targets an ally. With no current action, the node fails.
 */
using BTree;

namespace Lornetro
{
	public class CheckActionAgentSelectionNode : SimAgentNode
	{
		public CheckActionAgentSelectionNode() 
            : base()
		{
		}

        public CheckActionAgentSelectionNode(CheckActionAgentSelectionNode node)
            : base(node)
		{
		}
        
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			
			bool success = false;
			
			if ( agent.currentAction != null )
			{
    				success = agent.currentAction.IsTargetingAlly();
			}		

			if ( success ) 	
				return STATUS.STATE_COMPLETE;
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckActionAgentSelectionNode( this );
		}
	}
}
