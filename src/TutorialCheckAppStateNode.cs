/*
 * Tutorial node that completes when appState matches the tutorial manager's current app state,
 * ignoring case, and fails otherwise.
 */
using System;
using BehaviourTreeInternal;
using BTree;

    public class TutorialCheckAppStateNode : BehaviourTreeNode
    {
        public string appState;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            var blackTuorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();

            // String.Compare treats two nulls as equal, so a null appState matches a null current
            // state.
            if (String.Compare(appState, blackTuorialManager.CurrentAppState, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return STATUS.STATE_COMPLETE;
            }

            return STATUS.STATE_FAILED;
        }
    }
