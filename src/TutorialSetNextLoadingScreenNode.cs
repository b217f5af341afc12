/*
 * Hands screenId and locTipId to the scene transitioner to prepare the next loading screen, and
 * completes immediately.
 */
using BTree;
using Lornetro;


public class TutorialSetNextLoadingScreenNode : BehaviourTreeNode
{
	public int screenId = 0;
	public string locTipId;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialSetNextLoadingScreenNode: sceneId {0}, locTipId {1}", screenId, locTipId);
		}

		Singleton<SceneTransitioner>.Instance.SetupNextScreen(screenId, locTipId);

		return STATUS.STATE_COMPLETE;
	}
}
