/*
 * Condition node that looks for a living ally of the agent's faction whose health passes a
 * threshold test. The test uses points or a percentage, and either at-least or below. The ally
 * list is shuffled with the sim manager's Rng, so when several allies qualify, the one chosen
 * depends on that generator. The first ally that passes has its object id written to the
 * blackboard under bbAllyId.
 */
using System.Collections.Generic;
using BTree;
using online.common.services.photon;
using SimUtil;


namespace Lornetro
{
	public class CheckAllyHealthNode : SimAgentNode
	{
		public BlackboardKey bbAllyId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("⒄⒉⒉⒜⒚⒌⒁", 9413));
		public int threshold;
		public bool isMoreThanOrEqual;
		public bool isPercentage;


		public CheckAllyHealthNode() 
            : base()
		{
		}

        public CheckAllyHealthNode(CheckAllyHealthNode node)
            : base(node)
		{
			bbAllyId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("⎓⎞⎞⎋⎍⎛⎖", 9170));
			threshold = node.threshold;
			isMoreThanOrEqual = node.isMoreThanOrEqual;
			isPercentage = node.isPercentage;
			bbAllyId = node.bbAllyId.Clone(); 
		}
        
        
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			BlackSimManager simManager = GetSimManager( behaviourTree );
		
			// Includes the agent itself. The loop skips it by object id.
			List<SimPlayerAgent> charactersOfFaction = simManager.GetLivingCharactersOfFaction( agent.faction );

			// Shuffles the list in place, so ties between qualifying allies are not resolved by
			// list order.
			SimUtils.ShuffleList<SimPlayerAgent>( simManager.Rng, charactersOfFaction );

			bool success = false;
			
			// success is overwritten for each ally. It only stays true because the loop breaks on
			// the first pass. Example: with a below-40-percent test and allies at 80 and 30
			// percent, only the 30 percent ally can be stored.
			for (int i = 0; i < charactersOfFaction.Count; ++i)
			{
    				SimPlayerAgent nextAgent = charactersOfFaction[i];
    				
    				if ( nextAgent.GetObjectId() == agent.GetObjectId() )
    					continue;
    
    				if ( isPercentage )
    				{
    					if (isMoreThanOrEqual)
    					{
    						success = nextAgent.CurrentHealthPointPercent >= threshold;
    					}
    					else
    					{
    						success = nextAgent.CurrentHealthPointPercent < threshold;
    					}
    				}
    				else
    				{
    					if ( isMoreThanOrEqual)
    					{
    						success = nextAgent.CurrentHealthPoints >= threshold;
    					}
    					else
    					{
    						success = nextAgent.CurrentHealthPoints < threshold;
    					}
    				}
    
    				if ( success )
    				{
    					behaviourTree.SetBlackboardEntryByType<int>( bbAllyId, nextAgent.GetObjectId() );
    					break;
    				}
    			}

			// With no ally other than the agent, the loop never sets success and the node fails.
			if ( success ) 	
				return STATUS.STATE_COMPLETE;
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckAllyHealthNode( this );
		}
	}
}
