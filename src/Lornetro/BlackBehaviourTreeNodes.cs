/*
 * Holds two condition nodes that inspect the agent that owns the running tree. Each returns
 * STATE_COMPLETE when its test passes and STATE_FAILED otherwise. ActionHasTargetTypes checks the
 * effect bundles of the agent's current action. AllAlliesHealthState compares the alive flag of
 * every other agent of the same challenger against a configured value.
 */
using System.Collections.Generic;
using JsonFx.Json;
using BTree;
using UnityEngine;
using SimUtil;
using common.x.tinyjson;

namespace Lornetro
{
	public class ActionHasTargetTypes : SimAgentNode
	{
		public string targetType;

		public ActionHasTargetTypes() : base()
		{
		}

		public ActionHasTargetTypes( ActionHasTargetTypes node )
			: base( node )
		{
			targetType = node.targetType;
		}

		public override BehaviourTreeNode Clone()
		{
			return new ActionHasTargetTypes( this );
		}

		/// <summary>
		/// Completes on the first bundle whose statusTarget string equals targetType. It fails when
		/// there is no agent, no current action, no bundle list, or no match, including when the
		/// list is empty.
		/// </summary>
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			
			if ( agent == null || agent.currentAction == null || agent.currentAction.effectBundles == null )
    				return STATUS.STATE_FAILED;
			   
			List<SimEffectBundle> effectBundles = agent.currentAction.effectBundles;
			
			for (int x=0; x<effectBundles.Count; x++)
			{
				if ( effectBundles[x].statusTarget == targetType)
				{
					return STATUS.STATE_COMPLETE;
				}
			}

			return STATUS.STATE_FAILED;
		}
		
	}
	public class AllAlliesHealthState : SimAgentNode
	{
		public bool alive;
		
		public AllAlliesHealthState() : base()
		{
		}
		
		public AllAlliesHealthState( AllAlliesHealthState node )
			: base( node )
		{
			alive = node.alive;
		}

		public override BehaviourTreeNode Clone()
		{
			return new AllAlliesHealthState( this );
		}
		
		/// <summary>
		/// Fails as soon as one other agent's isAlive differs from alive. For example, with alive
		/// true and one ally dead, it returns STATE_FAILED. When the challenger has no agents
		/// besides this one, it completes.
		/// </summary>
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			
			if ( agent == null )
    				return STATUS.STATE_FAILED;
			   
			int objectId = agent.GetObjectId();
			
			BlackSimManager simManager = GetSimManager( behaviourTree );
			SimPlayerChallenger challenger = simManager.GetPlayerChallengerByAgentId( objectId );
			
			for (int x=0; x<challenger.playerAgents.Count; x++)
			{
				SimPlayerAgent nextAgent = challenger.playerAgents[x];
				
				// Skips the agent running the tree, so only the other agents are tested.
				if (nextAgent.GetObjectId() == objectId)
					continue;
					
				bool army_alive = nextAgent.isAlive;
				
				// Equivalent to alive != army_alive.
				if ((alive && !army_alive) || (!alive && army_alive))
				{
					return STATUS.STATE_FAILED;
				}
			}

			return STATUS.STATE_COMPLETE;
		}
		
	}
}
