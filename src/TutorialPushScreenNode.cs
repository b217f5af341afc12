/*
 * Pushes the screen named by screenName; a null or empty name pushes nothing. The node completes
 * in both cases.
 */
using System;
using BTree;
using Lornetro;


public class TutorialPushScreenNode : BehaviourTreeNode
{
	public String screenName;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialPushScreenNode: {0}", screenName);
		}

		if(!string.IsNullOrEmpty(screenName))
		{
			ScreenManager.Instance.PushScreen(screenName);
		}

		return STATUS.STATE_COMPLETE;
	}
}
