/*
 * Shows the tutorial screen and, unless notShowDialog is set, fills its dialog with text, width
 * and a pixel offset. It then applies the input block and overlay flags, and completes on the same
 * tick.
 */
using BTree;
using UnityEngine;


public class TutorialShowPopupNode : BehaviourTreeNode
{
	public string text = string.Empty;
	public int width = 0;
	public int offsetX = 0;
	public int offsetY = 0;
	public bool notShowDialog = false;
	public bool showOverlay = false;
	public bool blockInput = false;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialShowPopupNode: blockInput {0}, notShowDialog {1}", blockInput, notShowDialog);
		}

		BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		// The second argument is the inverse of notShowDialog, which matches whether SetupDialog
		// runs below.
		tutorialManager.ShowTutorialScreen(true, !notShowDialog);
		if (!notShowDialog)
		{
			tutorialManager.tutorialScreen.SetupDialog(text, width, new Vector2(offsetX, offsetY));
		}

		// This runs even when no dialog is shown, so a node with notShowDialog set can still block
		// input or show the overlay.
		tutorialManager.BlockInput(blockInput, showOverlay);

		return STATUS.STATE_COMPLETE;
	}
}
