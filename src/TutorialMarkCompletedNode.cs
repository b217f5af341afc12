/*
 * Tutorial step that asks the tutorial manager to mark the current tutorial complete and then
 * completes on the same Tick.
 */
using UnityEngine;
using BTree;

public class TutorialMarkCompletedNode : BehaviourTreeNode
{


    public TutorialMarkCompletedNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        var blackcombTutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        blackcombTutorialManager.MarkCurrentTutorialComplete();
        return STATUS.STATE_COMPLETE;
    }
}
