/*
 * Condition node that finds the living member of the agent's faction with the fewest health
 * points, optionally leaving out the agent itself. It tests that member against threshold, using
 * points or a percentage and either at-least or below. On success it stores that member's object
 * id in the blackboard under bbAllyId. The list is shuffled with the sim manager's Rng before the
 * search, so ties for lowest health are broken by that shuffle.
 */
using System.Collections.Generic;
using BTree;
using online.common.services.photon;
using SimUtil;

namespace Lornetro
{
	public class CheckLowestAllyHealthNode : SimAgentNode
	{
		public BlackboardKey bbAllyId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("", 7303));
		public int threshold;
		public bool isMoreThanOrEqual;
		public bool isPercentage;
		/// <summary>
		/// Defaults to true, so unless it is configured otherwise the agent is never picked as its
		/// own lowest ally.
		/// </summary>
		public bool excludeSelf = true;
		
		public CheckLowestAllyHealthNode() 
            : base()
		{

		}

        public CheckLowestAllyHealthNode(CheckLowestAllyHealthNode node)
            : base(node)
        {
			bbAllyId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("", 6625));
			excludeSelf = node.excludeSelf;
			threshold = node.threshold;
			isMoreThanOrEqual = node.isMoreThanOrEqual;
			isPercentage = node.isPercentage;
			bbAllyId = node.bbAllyId.Clone();
			
        }
		
		/// <summary>
		/// Returns the first agent with the strictly smallest CurrentHealthPoints, or null for an
		/// empty list or when every entry is excluded. The search always uses raw points, even when
		/// the later test uses a percentage. An agent at 50 of 500 points is picked over one at 60
		/// of 60.
		/// </summary>
		private SimPlayerAgent GetLowestHealthAgent( List<SimPlayerAgent> agents, int excludeAgentId = -1 )
		{
			SimPlayerAgent targetAgent = null;
			for ( int i = 0; i < agents.Count; ++i )
			{
				SimPlayerAgent nextAgent = agents[i];
				
				if ( nextAgent.GetObjectId() == excludeAgentId )
					continue;

				if (targetAgent == null || nextAgent.CurrentHealthPoints < targetAgent.CurrentHealthPoints)
				{
					targetAgent = nextAgent;
				}
			}
			return targetAgent;
		}
        
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			BlackSimManager simManager = GetSimManager( behaviourTree );
		
			List<SimPlayerAgent> charactersOfFaction = simManager.GetLivingCharactersOfFaction( agent.faction );

			SimUtils.ShuffleList<SimPlayerAgent>( simManager.Rng, charactersOfFaction );

			bool success = false;
			
			// -1 is the no-exclusion value passed when excludeSelf is false. Example: faction
			// points 50, 20 and 20 with a below-30 test. One of the 20-point members is picked
			// depending on the shuffle, passes, and its id is stored.
			SimPlayerAgent nextAgent = GetLowestHealthAgent( charactersOfFaction, excludeSelf ? agent.GetObjectId() : -1 );
			
			// A null result, meaning no eligible member, leaves success false and the blackboard
			// untouched.
			if (nextAgent != null)
			{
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
				}
			}

			if ( success ) 	
				return STATUS.STATE_COMPLETE;
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckLowestAllyHealthNode( this );
		}
	}
}
