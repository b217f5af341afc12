/*
 * Sets input overrides on battle HUD buttons and the gameplay screen. With setAll, only
 * click-block overrides are set, from convertInputsToTapEvents, on the settings widget, every
 * action and passive button and the swapper elements. Otherwise only the group chosen by
 * battleButton changes, and its action and passive buttons also get hold-block and hold-only
 * overrides. The node completes in every case.
 */
using UnityEngine;
using BTree;

public partial class TutorialConvertTapsOnBattleButtonNode : BehaviourTreeNode
{

	public bool convertInputsToTapEvents;
	public bool convertLongHoldsToTapEvents;
	public bool allowLongHoldsOnly;
	public bool setAll = false;

	// Constructor
	public TutorialConvertTapsOnBattleButtonNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}

		GameplayScreen gameplayScreen = BlackcombServiceLocator.Get<GameplayScreen>();
		BattleHud battleHUD = gameplayScreen.BattleHud;

		if (gameplayScreen != null && battleHUD != null)
		{
			// setAll ignores convertLongHoldsToTapEvents and allowLongHoldsOnly and leaves the
			// hold overrides as they were.
			if (setAll)
			{
				gameplayScreen._settingsWidget.clickBlockedOverride = convertInputsToTapEvents;
				
				battleHUD._basicAction.clickBlockedOverride = convertInputsToTapEvents;
				battleHUD._energyAction1.clickBlockedOverride= convertInputsToTapEvents;
				battleHUD._energyAction2.clickBlockedOverride= convertInputsToTapEvents;
				battleHUD._energyAction3.clickBlockedOverride= convertInputsToTapEvents;
				battleHUD._specialActionBtn.clickBlockedOverride = convertInputsToTapEvents;
				
				battleHUD._passiveButton1.clickBlockedOverride = convertInputsToTapEvents;
				battleHUD._passiveButton2.clickBlockedOverride = convertInputsToTapEvents;
				battleHUD._passiveButton3.clickBlockedOverride = convertInputsToTapEvents;
				
				// A single call applies the click override to all of the swapper's elements.
				gameplayScreen.Swapper.SetClickOverridesForElements(convertInputsToTapEvents);
			}
			else
			{
				// Only the chosen group changes; a value with no case changes nothing, and the
				// node still completes.
				switch (battleButton)
				{
				// The menu group takes only the click override; the hold settings don't apply to
				// it.
				case BattleButtonTypes.MenuBtns:
					gameplayScreen._settingsWidget.clickBlockedOverride = convertInputsToTapEvents;
					break;
				case BattleButtonTypes.PrimaryActionBtn:
					battleHUD._basicAction.clickBlockedOverride = convertInputsToTapEvents;
					// Each action button gets the same three values: click block from
					// convertInputsToTapEvents, hold block from convertLongHoldsToTapEvents and
					// hold-only from allowLongHoldsOnly.
					battleHUD._basicAction.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._basicAction.onlyHoldAllowedOverride = allowLongHoldsOnly;
					break;
				case BattleButtonTypes.EnergyActionBtn:
					// The three energy action slots always get identical settings, so this node
					// can't set them one by one.
					battleHUD._energyAction1.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._energyAction2.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._energyAction3.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._energyAction1.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._energyAction2.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._energyAction3.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._energyAction1.onlyHoldAllowedOverride = allowLongHoldsOnly;
					battleHUD._energyAction2.onlyHoldAllowedOverride = allowLongHoldsOnly;
					battleHUD._energyAction3.onlyHoldAllowedOverride = allowLongHoldsOnly;
					break;
				case BattleButtonTypes.SpecialActionBtn:
					battleHUD._specialActionBtn.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._specialActionBtn.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._specialActionBtn.onlyHoldAllowedOverride = allowLongHoldsOnly;
					break;
				case BattleButtonTypes.PassiveBtn:
					// The three passive buttons are likewise always set together.
					battleHUD._passiveButton1.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._passiveButton2.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._passiveButton3.clickBlockedOverride = convertInputsToTapEvents;
					battleHUD._passiveButton1.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._passiveButton2.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._passiveButton3.holdBlockedOverride = convertLongHoldsToTapEvents;
					battleHUD._passiveButton1.onlyHoldAllowedOverride = allowLongHoldsOnly;
					battleHUD._passiveButton2.onlyHoldAllowedOverride = allowLongHoldsOnly;
					battleHUD._passiveButton3.onlyHoldAllowedOverride = allowLongHoldsOnly;
					break;
				// Swappers take only the click override, as in the setAll branch.
				case BattleButtonTypes.PlayerSwappers:
					gameplayScreen.Swapper.SetClickOverridesForElements(convertInputsToTapEvents);
					break;
				}
			}
		} else
		{
			// The node doesn't fail here; it logs the error and still returns complete.
			GARLETORDebug.LogError("GameplayScreen and BattleHud must not be null");
		}

		return STATUS.STATE_COMPLETE;
	}

}
