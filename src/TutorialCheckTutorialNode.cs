/*
 * Tutorial node that completes when the tutorial manager records tutorialId as completed, and
 * fails otherwise.
 */
using BehaviourTreeInternal;
using BTree;
using UnityEngine.Serialization;


public class TutorialCheckTutorialNode : BehaviourTreeNode
{
    public int tutorialId;

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombServiceLocator.Get<BlackcombTutorialManager>().IsTutorialCompleted(tutorialId))
            return STATUS.STATE_COMPLETE;

        return STATUS.STATE_FAILED;
    }
}
