/*
 * One-shot tutorial step that copies isEnabled onto AutomatedSavingHandler.Instance.IsEnabled and
 * completes on the same Tick; with the default of true it turns the handler on.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialEnableAutomatedSavingNode : BehaviourTreeNode
{
    public bool isEnabled = true;

    public TutorialEnableAutomatedSavingNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        AutomatedSavingHandler.Instance.IsEnabled = isEnabled;

        return STATUS.STATE_COMPLETE;
    }
}
