/*
 * Finds the sim agent by agentId and its visual agent, then asks the gameplay input's TargetPicker
 * to pick it. The node completes without checking the result of the pick.
 */
using BTree;
using Lornetro;


public class TutorialSetPlayerTargetNode : BehaviourTreeNode
{
	public int agentId = 0;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialSetPlayerTargetNode: agentId {0}", agentId);
		}

		BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim> ();
		BlackSimManager sim = blackUnitySim.SimManager;
		SimPlayerAgent agent = sim.GetAgentByID (agentId);
		VisualPlayerAgent visAgent = blackUnitySim.GetVisualAgent(agent);
		
		// The agent counts as a player when its faction equals the sim's player faction; this
		// value is passed to PickObject.
		bool isPlayer = agent.faction == sim.GetPlayerFaction();

		TargetPicker picker  = GameplayServiceLocatorHelper.Get<GameplayInputManager>().TargetPicker;
		// Attempt the pick
		picker.PickObject (visAgent, isPlayer, true);

		return STATUS.STATE_COMPLETE;
	}
}
