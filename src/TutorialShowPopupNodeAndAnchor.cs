using BTree;
using UnityEngine;


public class TutorialShowPopupNodeAndAnchor : BehaviourTreeNode
{
	public string text;
	public int width;
	//this is the target gameObject that the popup should be associated with
	public BlackboardKey m_TargetGameObject = new BlackboardKey("TargetGameObject");
	// This is where the anchor of the popup should be placed, so (0,0) would mean it's centered over the target
	public TutorialScreen.AnchorToSide anchorToTargetSide = TutorialScreen.AnchorToSide.Centre;
	//this defines an offset beyond that
	public int offsetX = 0;
	public int offsetY = 0;
	public bool notShowDialog = false;
	public bool showOverlay = false;
	public bool blockInput = false;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialShowPopupNodeAndAnchor: blockInput {0}, notShowDialog {1}", blockInput, notShowDialog);
		}

		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		GameObject anchor = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;
		tutorialManager.ShowTutorialScreen(true, !notShowDialog);
		if (!notShowDialog)
		{
			tutorialManager.tutorialScreen.SetupDialog(text, width, anchor, anchorToTargetSide, new Vector2(offsetX, offsetY));
		}

		tutorialManager.BlockInput(blockInput, showOverlay);
		
		return STATUS.STATE_COMPLETE;
	}
}
