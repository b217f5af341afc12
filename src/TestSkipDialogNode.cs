/*
 * A behaviour tree node that sends eventToSimulate, the close-button event unless changed, to the
 * current cut scene's game object. Tick fails when no CutSceneManager is registered or no cut
 * scene is current. Otherwise it completes, whether or not anything handles the message.
 */
using online.common.services.photon;
using BTree;
using UnityEngine;

public class TestSkipDialogNode : BehaviourTreeNode
{
    public string eventToSimulate   = PnpEventConstants.CLOSE_BUTTON;

    public TestSkipDialogNode()
    {
    }

    public TestSkipDialogNode(TestSkipDialogNode node)
    {
        eventToSimulate      = PnpEventConstants.CLOSE_BUTTON;
        eventToSimulate     = node.eventToSimulate;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestSkipDialogNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // Registration is checked before Get, so an absent manager gives STATE_FAILED.
        if (!BlackcombServiceLocator.IsRegistered<CutSceneManager>())
        {
            return STATUS.STATE_FAILED;
        }

        CutSceneManager csManager   = BlackcombServiceLocator.Get<CutSceneManager>();

        if (csManager.CurrentCutScene == null)
        {
            return STATUS.STATE_FAILED;
        }

        GameObject gameObject   = csManager.CurrentCutScene.gameObject;
        gameObject.SendMessage(eventToSimulate, SendMessageOptions.DontRequireReceiver);

        return STATUS.STATE_COMPLETE;
    }
}
