/*
 * Tutorial step that completes once the camera manager's current camera type is Main. The first
 * Tick starts PlayIntroSequence as a coroutine on the BlackUnitySim component. The coroutine
 * checks the camera once per frame and then sets finishedAnims, and Ticks return running until
 * they see that flag.
 */
using System.Collections;
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialIntroAnimationNode : BehaviourTreeNode
{
    private BlackUnitySim unitySim;
    private bool startCoroutine = false;

    private bool finishedAnims = false;

    public TutorialIntroAnimationNode()
    {
    }

    private IEnumerator PlayIntroSequence()
    {       
		while (CameraManager.Instance.currentCameraType != CameraTypes.Main)
        {
            yield return null;
        }

		finishedAnims = true;
	}

    // What the behaviour tree item should do when it is processed by the tree.
    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }
        unitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
        if (!startCoroutine)
        {
            unitySim.StartCoroutine(PlayIntroSequence());
            startCoroutine = true;
        }

        if (finishedAnims)
        {
            // finishedAnims is not cleared here, so if this instance ticks again it starts a new
            // coroutine but completes on that same Tick.
            startCoroutine = false;
            return STATUS.STATE_COMPLETE;
        }
        return STATUS.STATE_RUNNING;
    }
}
