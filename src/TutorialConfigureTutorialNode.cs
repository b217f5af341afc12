/*
 * Copies three flags onto the registered tutorial manager and completes at once: back-button
 * permission, termination on app state change, and DontEnableInputAfterComletition. All three
 * default to false.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureTutorialNode : BehaviourTreeNode
{
	// Allow back button?
	public bool allowBackButton = false;

	public bool terminateOnAppStateChange = false;

	public bool dontEnableInputAfterCompletition = false;
	
	// Constructor
	public TutorialConfigureTutorialNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}
		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		tutorialManager.AllowBackButton = allowBackButton;
		tutorialManager.TerminateOnAppStateChange = terminateOnAppStateChange;
		tutorialManager.DontEnableInputAfterComletition = dontEnableInputAfterCompletition;
		
		return STATUS.STATE_COMPLETE;
	}
}
