/*
 * Copies tutorialHandlesNavigation, which is true by default, into the registered tutorial
 * manager's IsHandlingNavigation and completes in the same tick.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureNavigationNode : BehaviourTreeNode
{
	public bool tutorialHandlesNavigation = true;

	// Constructor
	public TutorialConfigureNavigationNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

		BlackcombTutorialManager tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
		tutorialManager.IsHandlingNavigation = tutorialHandlesNavigation;

		return STATUS.STATE_COMPLETE;
	}
}
