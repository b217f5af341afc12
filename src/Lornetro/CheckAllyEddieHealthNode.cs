/*
 * Condition node that tests the health of the faction's Eddie agent against a threshold. The value
 * tested is either raw points or a percentage, and the test is either at-least or below. When the
 * test passes, the node writes Eddie's object id to the blackboard under bbAllyId, so later nodes
 * can target that agent.
 */
using BTree;
using online.common.services.photon;

namespace Lornetro
{
	public class CheckAllyEddieHealthNode : SimAgentNode
	{
		public BlackboardKey bbAllyId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("", 6323));
		public int threshold;
		public bool isMoreThanOrEqual;
		public bool isPercentage;
		
		public CheckAllyEddieHealthNode() 
            : base()
		{

		}

        public CheckAllyEddieHealthNode(CheckAllyEddieHealthNode node)
            : base(node)
        {
			bbAllyId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("ᵀᵍᵍᵘᵞᵈᵅ", 7425));
			threshold = node.threshold;
			isMoreThanOrEqual = node.isMoreThanOrEqual;
			isPercentage = node.isPercentage;
			bbAllyId = node.bbAllyId.Clone();
        }
        
		/// <summary>
		/// The node fails without touching the blackboard when Eddie is missing, dead, not visible,
		/// or has slotId -1. Example: with isPercentage set, isMoreThanOrEqual false and threshold
		/// 50, an Eddie at 30 percent passes (30 &lt; 50) and its id is stored.
		/// </summary>
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			BlackSimManager simManager = GetSimManager( behaviourTree );
			
			SimPlayerAgent eddie = simManager.GetEddieForFaction( agent.faction );

			bool success = false;
			
    		// slotId -1 is treated here as not placed, and such an Eddie is not considered.
    		if ( eddie != null && eddie.isAlive && eddie.slotId != -1 && eddie.isVisible )
			{
    			if ( isPercentage )
    			{
    				if (isMoreThanOrEqual)
    				{
    					success = eddie.CurrentHealthPointPercent >= threshold;
    				}
    				else
    				{
    					success = eddie.CurrentHealthPointPercent < threshold;
    				}
    			}
    			else
    			{
    				if ( isMoreThanOrEqual)
    				{
    					success = eddie.CurrentHealthPoints >= threshold;
    				}
    				else
    				{
    					success = eddie.CurrentHealthPoints < threshold;
    				}
    			}
			
    			// The id is written only on success, so after a failure the key keeps whatever
    			// value it held before.
    			if ( success )
    			{
    				behaviourTree.SetBlackboardEntryByType<int>( bbAllyId, eddie.GetObjectId() );
    			}
    		}
			  
			if ( success ) 	
				return STATUS.STATE_COMPLETE;
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckAllyEddieHealthNode( this );
		}
	}
}
