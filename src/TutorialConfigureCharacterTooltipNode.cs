/*
 * Sets whether the gameplay screen's character tooltip is enabled and whether it shows modifiers.
 * When ServiceLocator returns no GameplayScreen the settings are skipped, and the node returns
 * complete either way.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureCharacterTooltipNode : BehaviourTreeNode
{
	public bool enableTooltip = true;
	public bool showModifiers = false;

	// Constructor
	public TutorialConfigureCharacterTooltipNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose) {
		}

		GameplayScreen screen = ServiceLocator.Get<GameplayScreen>();
        if (screen != null)
        {			
            screen.IsEnabledCharacterTooltip = enableTooltip;
            screen.CharacterTooltipShowModifiers = showModifiers;
        }
		
		return STATUS.STATE_COMPLETE;
	}
}
