/*
 * Sets the interaction-kicker override on the gameplay screen's Kickers from
 * showInteractionKickers, then completes. The flag defaults to false, so the override is false
 * unless the node is configured otherwise.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureKickersNode : BehaviourTreeNode
{
	public bool showInteractionKickers = false;

	// Constructor
	public TutorialConfigureKickersNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

		GameplayScreen screen = BlackcombServiceLocator.Get<GameplayScreen>();
		screen.Kickers.IsInteractionKickerEnabledOverride = showInteractionKickers;

		return STATUS.STATE_COMPLETE;
	}
}
