/*
 * Stores triggerName and parameter on the battle dialog manager as its next custom dialog trigger
 * and value. When no manager is found, nothing is set, but the node still completes.
 */
using BTree;

public class TutorialTriggerDialogNode : BehaviourTreeNode
{
	public string triggerName;
	public string parameter;
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			Logger.DebugFormat("TutorialShowPopupNode: trigger {0}, parameter {1}", triggerName, parameter);
		}

		BattleDialogManager battleDialogManager = ServiceLocator.Get<BattleDialogManager>();

		if (battleDialogManager != null)
		{
			battleDialogManager.NextCustomDialogTrigger = triggerName;
			battleDialogManager.NextCustomDialogTriggerValue = parameter;
		}
		return STATUS.STATE_COMPLETE;
	}
}
