/*
 * Tutorial step that resolves a sim agent to its visual GameObject and stores it under
 * TargetGameObject. With findEddieAgent the agent is Team1's Eddie; otherwise it is looked up by
 * agentId. When characterDef is at or above SimDataDefinition.characterBaseValue, the first living
 * agent whose primary character definition id equals characterDef replaces that result. The step
 * fails if the sim manager is not ready or no visual agent is found.
 */
using UnityEngine;
using BTree;
using Lornetro;
using System.Collections.Generic;

public class TutorialFindGameObjectByAgentIdNode : BehaviourTreeNode
{
    public int agentId;
    public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");
	public bool findEddieAgent;

	public int characterDef = -1;

    public TutorialFindGameObjectByAgentIdNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }
		bool findAgentByCharDef = (characterDef >= SimDataDefinition.characterBaseValue);
		
		BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
        BlackSimManager simManager = blackUnitySim.SimManager;
        // Returning failed rather than running means a tree that reaches this step before the sim
        // manager exists does not wait for it.
        if (simManager == null)
        {
            GARLETORDebug.LogError("Trying to find a visual player agent by Id before BlackSimManager was ready.");
            return STATUS.STATE_FAILED;
        }

        SimPlayerAgent simAgent = null;
        if (findEddieAgent)
        {
            simAgent = simManager.GetEddieForFaction(FactionType.Team1);
        }
        else
        {
            simAgent = simManager.GetAgentByID(agentId);
			//if we're attempting to find this agent by the char def
			if (findAgentByCharDef)
			{
				//iterate through the living agents and check
				List<SimPlayerAgent> playerAgents = simManager.GetLivingCharacters();
				// If no living agent matches characterDef, the agent found by agentId is kept.
				foreach(SimPlayerAgent agent in playerAgents)
				{
					if (characterDef == agent.primaryCharacterDefinition.id)
					{
						simAgent = agent;
						break;
					}
				}
			}
        }

        VisualPlayerAgent visualAgent = blackUnitySim.GetVisualAgent(simAgent);
        if (visualAgent == null)
        {
            GARLETORDebug.LogError("Unable to find VisualPlayerAgent associated with Id. " + agentId + ".");
            return STATUS.STATE_FAILED;
        }

        behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, visualAgent.gameObject);

        return STATUS.STATE_COMPLETE;
    }

}
