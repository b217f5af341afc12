/*
 * Tutorial step that either hides the tutorial screen or, when blockInput is set, only calls
 * BlockInput(true) and leaves the screen as it is; either way it completes on the same Tick.
 */
using UnityEngine;
using BTree;

public class TutorialHidePopupNode : BehaviourTreeNode
{
	public bool blockInput;

    public static void get_baseOffset()
    {
    }

    public TutorialHidePopupNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();   
		if(!blockInput)
		{
			tutorialManager.ShowTutorialScreen(false, true);
		}
		else
		{
			tutorialManager.BlockInput(true);
		}

        return STATUS.STATE_COMPLETE;
    }
}
