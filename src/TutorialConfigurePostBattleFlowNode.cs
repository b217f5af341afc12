/*
 * Returns running until ScreenManager's top screen is a GameStarsScreen. It then sets whether that
 * screen proceeds to the box-received screen and completes.
 */
using UnityEngine;
using BTree;

public class TutorialConfigurePostBattleFlowNode : BehaviourTreeNode
{
	public bool ProceedToBoxReceivedScreen = true;

	public TutorialConfigurePostBattleFlowNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
        }

        UIScreen screen = ScreenManager.Instance.GetTopScreen();
        GameStarsScreen starScreen = screen as GameStarsScreen;
        if (starScreen == null)
        {
            return STATUS.STATE_RUNNING;
        }

        starScreen.ProceedToBoxReceivedScreen = ProceedToBoxReceivedScreen;
		return STATUS.STATE_COMPLETE;
	}
}
