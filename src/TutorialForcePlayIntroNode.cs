/*
 * Tutorial step that sets forceDialogDisplay on the registered WorldScreen to forcePlayIntro. It
 * keeps returning running until a WorldScreen is registered with the service locator, and fails if
 * the registered entry is null.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialForcePlayIntroNode : BehaviourTreeNode
{
    public bool forcePlayIntro = true;

    public TutorialForcePlayIntroNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        if (!BlackcombServiceLocator.IsRegistered<WorldScreen>())
        {
            return STATUS.STATE_RUNNING;
        }

        WorldScreen worldScreen = BlackcombServiceLocator.Get<WorldScreen>();
        if (worldScreen == null)
        {
            return STATUS.STATE_FAILED;
        }

        worldScreen.forceDialogDisplay = forcePlayIntro;
        return STATUS.STATE_COMPLETE;
    }
}
