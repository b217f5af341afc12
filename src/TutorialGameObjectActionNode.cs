/*
 * Tutorial step that waits for a UI object found by rag-tag, can highlight it, and completes once
 * the player clicks it or any of its children. Tick drives three states. Searching looks the
 * object up and publishes it under TargetGameObject, and WaitingForClick subscribes OnClickHandler
 * to UICamera.onClick. The handler then moves to Click, where Tick undoes the highlight and popup
 * and calls Reset so the next run starts by searching again. Analytics enter is reported on every
 * Tick, and complete or fail when the node finishes.
 */
using UnityEngine;
using BTree;

public partial class TutorialGameObjectActionNode : TutorialAnalyticsNode
{
    /// <summary>
    /// Keeps OnClickHandler from being added to UICamera.onClick more than once while waiting;
    /// Reset clears it.
    /// </summary>
    bool m_isRegistered;

    public string ragTagCollectionId;
    public string ragTagId;
    public int ragTagSequence;

    public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");
    UnityEngine.GameObject	targetGameObject;

	public bool failOnNotFound;
	public bool waitUntilNotFound = true;
	public int highlightOffsetX;
	public int highlightOffsetY;
	public bool highlight = true;
	public bool showOverlay = true;
	public bool hidePopupAfter = true;
	public bool hideDialogAfter = true;
	public bool showDialog;

    public TutorialGameObjectActionNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        AnalyticsOnEnterNode(null);

        if (state == State.Searching)
        {
            targetGameObject = FindGameObjectByRagTagNode.FindRagTagObject(ragTagCollectionId, ragTagId, ragTagSequence);
            // The lookup result is written even when null, so later steps do not see a target left
            // over from an earlier run.
            behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, targetGameObject);
            if (targetGameObject == null)
            {
                // Waiting takes priority over failing: with both flags set the node retries on
                // every Tick, and with neither set it falls through to the final Reset and
                // completes without a target.
                if (waitUntilNotFound)
                {
                    return STATUS.STATE_RUNNING;
                }
                else if (failOnNotFound)
                {
                    Reset();
                    AnalyticsOnFailNode(null);
                    return STATUS.STATE_FAILED;
                }
            }
            else
            {
                state = State.WaitingForClick;
                // Without highlight the node still waits for the click, but shows no tutorial
                // screen, input block or highlight.
                if (highlight)
                {
                    BlackcombServiceLocator.Get<BlackcombTutorialManager>().ShowTutorialScreen(true, showDialog);
                    BlackcombServiceLocator.Get<BlackcombTutorialManager>().BlockInput(true, showOverlay);
                    BlackcombServiceLocator.Get<BlackcombTutorialManager>().HighlighObject(targetGameObject, highlight, 0, highlightOffsetX, highlightOffsetY, false, true, false);
                }
                return STATUS.STATE_RUNNING;
            }
        }
        else if (state == State.WaitingForClick)
        {
            if (m_isRegistered == false)
            {
                UICamera.onClick += OnClickHandler;
                m_isRegistered = true;
            }
            return STATUS.STATE_RUNNING;
        }
        else if (state == State.Click)
        {
            if (BlackcombTutorialManager.isVerbose)
            {
            }
            // The handler has already unsubscribed itself; removing a delegate that is not
            // attached leaves the event unchanged.
            UICamera.onClick -= OnClickHandler;
            if (highlight)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().HighlighObject(targetGameObject, false, 0, 0, 0, false, true, false);
            }
            if (hidePopupAfter)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().ShowTutorialScreen(false, true);
            }
            // The dialog is shown again only when hideDialogAfter is false.
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().tutorialScreen.ShowDialog(!hideDialogAfter);
            Reset();
            AnalyticsOnCompleteNode(null);
            return STATUS.STATE_COMPLETE;
        }

        Reset();
        AnalyticsOnCompleteNode(null);
        return STATUS.STATE_COMPLETE;
    }

    void OnClickHandler(UnityEngine.GameObject go)
    {
        if (null == go)
        {
            return;
        }

        // Walks from the clicked object up the parent chain, so a click on, for example, a label
        // inside the target button still counts as a click on the target.
        for (Transform parent = go.transform; null != parent; parent = parent.transform.parent)
        {
            if (parent.gameObject == targetGameObject)
            {
                state = State.Click;
                UICamera.onClick -= OnClickHandler;
                return;
            }
        }
    }

    public void Reset()
    {
        m_isRegistered  = false;
        state = State.Searching;
    }
}
