/*
 * Tutorial node that completes once the tutorial manager reports tutorialId completed, and fails
 * otherwise; only completion is checked, no partial progress.
 */
using BehaviourTreeInternal;
using BTree;
using Lornetro.Events;

    public class TutorialCheckTutorialProgressNode : BehaviourTreeNode
    {
        public int tutorialId;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            var blackTuorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

            if (blackTuorialManager.IsTutorialCompleted(tutorialId))
                return STATUS.STATE_COMPLETE;

            return STATUS.STATE_FAILED;
        }
    }
