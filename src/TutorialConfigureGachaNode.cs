/*
 * Looks up the GachaScreen instance through ScreenManager and sets its swipe hint and back-button
 * behaviour from the two flags. With no instance it fails rather than waiting; otherwise it
 * completes in the same tick.
 */
using BTree;

public class TutorialConfigureGachaNode : BehaviourTreeNode
{
	public bool showSwipeHint = false;
	public bool onBackButtonGoToFirstWorld = false;

	// Constructor
	public TutorialConfigureGachaNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

        GachaScreen screen = ScreenManager.Instance.GetScreenInstance<GachaScreen>();
        if (screen == null)
        {
            return STATUS.STATE_FAILED;
        }

		screen.ShowSwipeHint(showSwipeHint);
		screen.OnBackButtonGoToFirstWorld = onBackButtonGoToFirstWorld;

		
		return STATUS.STATE_COMPLETE;
	}
}
