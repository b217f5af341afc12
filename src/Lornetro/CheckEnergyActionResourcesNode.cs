/*
 * Condition node that decides whether the faction can afford a chosen energy action. It lists the
 * agent's possible energy action ids and resolves each to a SimActionBehaviour through the data
 * manager. It keeps those whose event AI type matches eventAiType, using exactMatch for the
 * comparison. It picks one of them, either the highest aiRating or the lowest energyCost. It
 * completes only if the challenger's energyPoints cover that one action's cost.
 */
using System.Collections.Generic;
using BTree;
using online.common.services.photon;
using SimUtil;

namespace Lornetro
{
	public class CheckEnergyActionResourcesNode : SimAgentNode
	{
		public BlackboardKey bbActionId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("ᏟᏜᏗᏒᏗᏊᏇᏁᏗᏚ", 5022));
		
		/// <summary>
		/// StringDropDownAttribute records SimEventAIType as the type behind the choices for this
		/// string.
		/// </summary>
		[StringDropDownAttribute(typeof(SimEventAIType))]
		public string eventAiType;
		public bool exactMatch;
		public bool highestValue;

		public CheckEnergyActionResourcesNode() 
            : base()
		{
		}
		
        
		public CheckEnergyActionResourcesNode( CheckEnergyActionResourcesNode node )
            : base(node)
		{
			bbActionId = new BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("⒊⒉⒂⒇⒂⒟⒒⒔⒂⒏", 9419));
			bbActionId = node.bbActionId.Clone(); 
			eventAiType = node.eventAiType;
			exactMatch = node.exactMatch;
			highestValue = node.highestValue;
		}
		
        
		public override STATUS Tick( BehaviourTree behaviourTree )
		{
			SimPlayerAgent agent = GetSimAgent( behaviourTree );
			List<int> actionIds = agent.GetPossibleActionIds( SimActionType.Energy );
			BlackSimManager simManager = GetSimManager( behaviourTree );
			SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction( agent.faction );
			
			SimActionBehaviour actionBehaviour = null;
			// Ids that do not resolve to a SimActionBehaviour are skipped. Ties keep the earlier
			// action, because the comparisons are strict.
			for (int i = 0; i < actionIds.Count; ++i)
			{
				SimActionBehaviour _actionBehaviour = simManager.dataManager.GetTunableObjectOfType(SimDataTypes.Actions, actionIds[i]) as SimActionBehaviour;
				if (_actionBehaviour != null)
				{
					if (_actionBehaviour.IsEventAiType( eventAiType, exactMatch ))
					{
						if (actionBehaviour == null)
						{
							actionBehaviour = _actionBehaviour;	
						}
						else if (highestValue)
						{
							if (_actionBehaviour.aiRating > actionBehaviour.aiRating)
							{
								actionBehaviour = _actionBehaviour;
							}
						}
						else if (_actionBehaviour.energyCost < actionBehaviour.energyCost)
						{
							actionBehaviour = _actionBehaviour;
						}
					}
				}
			}
			// With no matching action, the node fails whatever the energy.
			if (actionBehaviour != null && challenger.energyPoints >= actionBehaviour.energyCost)
			{
				return STATUS.STATE_COMPLETE;
			}
			return STATUS.STATE_FAILED;
		}

		public override BehaviourTreeNode Clone()
		{
			return new CheckEnergyActionResourcesNode( this );
		}
	}
}
