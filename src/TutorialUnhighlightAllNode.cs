/*
 * Tells the tutorial manager to remove all highlights, and completes on the same tick.
 */
using BTree;
using Lornetro;
using UnityEngine;


public class TutorialUnhighlightAllNode : BehaviourTreeNode
{
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.Debug("TutorialUnhighlightAllNode");
		}

		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		tutorialManager.UnhighlightAll();
			
		return STATUS.STATE_COMPLETE;
	}
}
