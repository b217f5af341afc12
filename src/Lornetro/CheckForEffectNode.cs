/*
 * Condition node that reads a target agent id from the blackboard under bbTargetId and completes
 * when that agent has an active effect whose id equals effectId. It depends on an earlier node
 * having stored the id, for example one of the ally health checks.
 */
using BTree;
using online.common.services.photon;
using SimUtil;

namespace Lornetro
{
	public class CheckForEffectNode : SimAgentNode
	{
		public BlackboardKey bbTargetId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("ᎾᎫᎸᎭᎯᎾᎵᎣᎮ", 5098));
		public int effectId;
		
		public CheckForEffectNode() 
            : base()
		{
		}
		
        
		public CheckForEffectNode( CheckForEffectNode node )
            : base(node)
		{
			bbTargetId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("ᎾᎫᎶᎸᎧᎷᎾᎴ", 7146));
			effectId = node.effectId;
			bbTargetId = node.bbTargetId.Clone();
		}
        
		public override BehaviourTreeNode Clone()
		{
			return new CheckForEffectNode( this );
		}
		
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			BlackSimManager simManager = GetSimManager( behaviourTree );
			
			// The id is read as an int, so the key must have been written as an int, as the ally
			// checks do with SetBlackboardEntryByType<int>.
			int targetId = behaviourTree.GetBlackboardValue<int>(bbTargetId);
			SimPlayerAgent targetAgent = simManager.GetAgentByID( targetId );
			
			// Matches on effect id only. No other parameter of the effect is tested.
			if (targetAgent.HasActiveEffectWithParams(effect => effect.id == effectId))
			{
				return STATUS.STATE_COMPLETE;
			}
			return STATUS.STATE_FAILED;
		}
	}
}
