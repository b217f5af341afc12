/*
 * Tutorial step that highlights or unhighlights the GameObject stored under TargetGameObject
 * through the tutorial manager and completes on the same Tick; a missing target completes with no
 * change.
 */
using UnityEngine;
using BTree;

public class TutorialHighlightObjectNode : BehaviourTreeNode
{
    public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");
    public int offsetX;
    public int offsetY;
    public bool isHighlighted;
    public bool showDialog;
    public int panelDepth;

    public TutorialHighlightObjectNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        var targetGameObject = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;
        if (targetGameObject == null)
        {
            return STATUS.STATE_COMPLETE;
        }
        var tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
        // Only highlighting shows the tutorial screen and blocks input; unhighlighting leaves both
        // as they are.
        if (isHighlighted)
        {
            tutorialManager.ShowTutorialScreen(true, showDialog);
            tutorialManager.BlockInput(true, true);
        }
		UIWidget uiWidget = targetGameObject.GetComponent<UIWidget>();
		// The box-collider scaling flag is true only when the target itself carries a UIWidget.
		bool setBoxColliderScale = uiWidget ? true : false;
        tutorialManager.HighlighObject(targetGameObject, isHighlighted, panelDepth, offsetX, offsetY, false, setBoxColliderScale, false);
        return STATUS.STATE_COMPLETE;
    }
}
