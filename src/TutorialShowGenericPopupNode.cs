/*
 * Pushes a GenericPopupThree filled with the title, body and OK-button text, and completes at once
 * without waiting for the popup to close.
 */
using BTree;
using UnityEngine;


public class TutorialShowGenericPopupNode : BehaviourTreeNode
{
	public string titleText = string.Empty;
	public string bodyText = string.Empty;
	public string okButtonText = string.Empty;

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
			// Avoid spamming the output from these.
		}

		ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill(
			titleText, 
			bodyText,
			false,
			okButtonText);
		
		return STATUS.STATE_COMPLETE;
	}
}
