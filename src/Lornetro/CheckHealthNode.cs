/*
 * Condition node that tests the health of the agent running the tree against threshold. With
 * isPercentage set it uses CurrentHealthPointPercent, otherwise CurrentHealthPoints.
 * isMoreThanOrEqual chooses between at-least and strictly-below. Nothing is written to the
 * blackboard.
 */
using BTree;
using SimUtil;

namespace Lornetro
{
	public class CheckHealthNode : SimAgentNode
	{
		public int threshold;
		public bool isMoreThanOrEqual;
		public bool isPercentage;
		
		public CheckHealthNode() 
            : base()
		{

		}

        public CheckHealthNode(CheckHealthNode node)
            : base(node)
        {
			threshold = node.threshold;
			isMoreThanOrEqual = node.isMoreThanOrEqual;
			isPercentage = node.isPercentage;
        }
        
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			
			bool success = false;
			
			// Equality counts as at-least. Example: 100 points against threshold 100 completes
			// with isMoreThanOrEqual set and fails without it.
			if ( isPercentage )
			{
				if (isMoreThanOrEqual)
				{
					success = agent.CurrentHealthPointPercent >= threshold;
				}
				else
				{
					success = agent.CurrentHealthPointPercent < threshold;
				}
			}
			else
			{
				if ( isMoreThanOrEqual)
				{
					success = agent.CurrentHealthPoints >= threshold;
				}
				else
				{
					success = agent.CurrentHealthPoints < threshold;
				}
			}

			if ( success ) 	
				return STATUS.STATE_COMPLETE;
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckHealthNode( this );
		}
	}
}
