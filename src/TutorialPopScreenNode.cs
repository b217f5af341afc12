/*
 * Pops the named screen, or the top screen when screenName is null or empty. If the popped screen
 * is a BlackcombScreen, CleanUpScreen is called on it. The node completes whether or not anything
 * was popped.
 */
using System;
using BTree;
using Lornetro;


public class TutorialPopScreenNode : BehaviourTreeNode
{
	public String screenName;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialPopScreenNode: {0}", screenName);
		}

		BlackcombScreen screen;
		if(!string.IsNullOrEmpty(screenName))
		{
			screen = ScreenManager.Instance.PopScreen(screenName) as BlackcombScreen;
		}
		else
		{
			screen = ScreenManager.Instance.PopScreen() as BlackcombScreen;
		}

		if(screen != null)
		{
			screen.CleanUpScreen();
		}

		return STATUS.STATE_COMPLETE;
	}
}
