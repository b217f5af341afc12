/*
 * Reloads the data of the existing gacha screen instance and completes. The node fails when
 * isGacha is false or when no gacha screen instance exists.
 */
using BTree;
using Lornetro;


public class TutorialReloadScreenNode : BehaviourTreeNode
{
	public bool isGacha = true;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialReloadScreenNode: isGacha - {0}", isGacha);
		}

		if(isGacha)
		{
			GachaScreen gacha = ScreenManager.Instance.GetScreenInstance<GachaScreen>();
			if(gacha != null)
			{
				gacha.ReloadData();
				return STATUS.STATE_COMPLETE;
			}
		}

		return STATUS.STATE_FAILED;
	}
}
