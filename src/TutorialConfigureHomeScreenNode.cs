/*
 * Sets ContinueLoadingWorlds to false on the registered HomeScreen and completes at once; the node
 * has no inputs, so false is the only value it ever writes.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureHomeScreenNode : BehaviourTreeNode
{
	// Constructor
	public TutorialConfigureHomeScreenNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

		HomeScreen screen = BlackcombServiceLocator.Get<HomeScreen>();
		screen.ContinueLoadingWorlds = false;
		
		return STATUS.STATE_COMPLETE;
	}
}
