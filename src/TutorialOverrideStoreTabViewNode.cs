/*
 * Tutorial step that sets tutorialOverrideStore on the first GachaScreen instance the screen
 * manager reports to overrideTabDisplay; with no instance it completes with no change.
 */
using System.Collections.Generic;
using UnityEngine;
using BTree;

public class TutorialOverrideStoreTabViewNode : BehaviourTreeNode
{
	public bool overrideTabDisplay = false;

    public TutorialOverrideStoreTabViewNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

		List<GachaScreen> screens = ScreenManager.Instance.FindScreenInstancesOfType<GachaScreen>();
		if(screens.Count > 0)
		{
			screens[0].tutorialOverrideStore = overrideTabDisplay;
		}

        return STATUS.STATE_COMPLETE;
    }
}
