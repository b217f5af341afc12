/*
 * Sets the left and right swipe hints on the tutorial screen from the two flags. A false flag is
 * passed through as well, so each tick can hide a hint as well as show it.
 */
using BTree;
using UnityEngine;


public class TutorialShowSwipeHintNode : BehaviourTreeNode
{
	public bool showLeftSwipe = false;
	private GameObject leftSwipeHintObj = null;

	public bool showRightSwipe = false;
	private GameObject rightSwipeHintObj = null;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialShowSwipeHintNode: showLeft {0}, showRight {1}", showLeftSwipe, showRightSwipe);
		}

		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

		tutorialManager.tutorialScreen.ShowSwipeHint(showLeftSwipe, TutorialScreen.SwipeDirection.Left);
		tutorialManager.tutorialScreen.ShowSwipeHint(showRightSwipe, TutorialScreen.SwipeDirection.Right);
		
		return STATUS.STATE_COMPLETE;
	}
}
