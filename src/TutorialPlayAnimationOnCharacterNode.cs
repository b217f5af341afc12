/*
 * Tutorial step that plays animation as an ability animation on the visual body of the sim agent
 * with agentId. It fails when no agent has that id, and completes without playing anything when
 * the agent has no visual body or that body is not visible.
 */
using UnityEngine;
using BTree;

public partial class TutorialPlayAnimationOnCharacterNode : BehaviourTreeNode
{
	public int agentId;
	public TutorialPlayAnimationOnCharacterNode()
	{
	}

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}
		
		BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
		BlackSimManager simManager = blackUnitySim.SimManager;
		var agent = simManager.GetAgentByID(agentId);
		if (agent == null)
		{
			GARLETORDebug.LogError("Trying to get an character by Id: " + agentId + " We couldn't find this agent");
			return STATUS.STATE_FAILED;
		}
		//play animation
		VisualPlayerAgent visualPlayerAgent = blackUnitySim.GetVisualAgent(agent);
		if (visualPlayerAgent != null && visualPlayerAgent.isVisible)
		{
			visualPlayerAgent.characterAnimator.PlayAbilityAnimation(animation);
		}
		
		return STATUS.STATE_COMPLETE;
	}
}
