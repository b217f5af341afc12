/*
 * Sets Revived on the top screen when it is a GameKilledScreen, then completes. It logs and fails
 * when there is no top screen or when the top screen is another type. Only the topmost screen is
 * examined.
 */
using BTree;
using Lornetro;


public class TutorialReviveNode : BehaviourTreeNode
{
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.Debug("TutorialReviveNode");
		}

		// Hack to get the current screen
		UIScreen currentScreen = ScreenManager.Instance.GetTopScreen();
		if(currentScreen == null)
		{
			Logger.Warning("Could not revive, no screen?");
			return STATUS.STATE_FAILED;
		}

		GameKilledScreen killScreen = currentScreen as GameKilledScreen;
		if(killScreen == null)
		{
			Logger.Error("Could not revive, wrong screen: " + currentScreen.GetType().ToString());
			return STATUS.STATE_FAILED;
		}

		killScreen.Revived = true;

		return STATUS.STATE_COMPLETE;
	}
}
