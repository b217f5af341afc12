using BTree;

namespace Lornetro
{
	public class CheckSpecialPointsNode : SimAgentNode
	{
		public CheckSpecialPointsNode() 
            : base()
		{

		}

        public CheckSpecialPointsNode(CheckSpecialPointsNode node)
            : base(node)
        {
        }
        
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			BlackSimManager simManager = GetSimManager( behaviourTree );
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction( agent.faction );

			// have to use other methods because there is a current issue where actions may require more than a single special point amount
			if (challenger.IsSpecialFull())
			{
				return STATUS.STATE_COMPLETE;
			}
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckSpecialPointsNode( this );
		}
	}
}
