/*
 * Sends an update request to either the gacha screen or the registered inventory screen, then
 * polls it across ticks. The first tick sends the request and returns RUNNING, and later ticks
 * stay RUNNING while IsWaitingForResponse is true. After that, hasSentRequest is cleared and
 * WasUpdateSuccess decides between complete and fail.
 */
using BTree;
using Lornetro;


public class TutorialSendInventoryUpdateNode : BehaviourTreeNode
{
	public bool isGacha = false;
	/// <summary>
	/// Cleared once a response has been read, so the same node can send again on a later run.
	/// </summary>
	private bool hasSentRequest = false;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{ 
			Logger.DebugFormat("TutorialSendInventoryUpdateNode: IsGacha? {0}", isGacha);
		}

		IServerRequestable screenManager = null;

		if (isGacha)
		{
			// Passing true makes Unity search inactive children as well.
			screenManager = ScreenManager.Instance.GetComponentInChildren<GachaScreen>(true);
		}
		else
		{
			if (!BlackcombServiceLocator.IsRegistered<InventoryScreen>())
			{
				return STATUS.STATE_FAILED;
			}

			screenManager = ServiceLocator.Get<InventoryScreen>();
		}

		if (!hasSentRequest)
		{
			hasSentRequest = true;
			screenManager.SendUpdateRequest(true, true);
			return STATUS.STATE_RUNNING;
		}
		else if (screenManager.IsWaitingForResponse)
		{
			return STATUS.STATE_RUNNING;
		}
		hasSentRequest = false;

		if (screenManager.WasUpdateSuccess)
		{
			return STATUS.STATE_COMPLETE;
		}

		return STATUS.STATE_FAILED;
	}
}
