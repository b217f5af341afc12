/*
 * Enables or disables the gameplay screen's letterbox under the TUTORIAL trigger. The node fails
 * only when no GameplayScreen is found.
 */
using BTree;
using Lornetro;


public class TutorialToggleLetterboxNode : BehaviourTreeNode
{
	public bool enable = false;
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialToggleLetterboxNode: {0}", enable ? "ENABLE" : "DISABLE");
		}

		GameplayScreen gpScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
		if (gpScreen != null)
		{
			if (enable)
			{
				gpScreen.EnableLetterBox(LetterBoxEffect.Trigger.TUTORIAL);
			}
			else
			{
				gpScreen.DisableLetterBox(LetterBoxEffect.Trigger.TUTORIAL);
			}

			return STATUS.STATE_COMPLETE;
		}
		else
		{
			return STATUS.STATE_FAILED;
		}
	}
}
