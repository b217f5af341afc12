/*
 * Applies a fixed set of HUD overrides to the battle screen in one tick and always returns
 * complete. Each public flag maps to one override on GameplayScreen, its BattleHud action buttons,
 * the InteractionManager hint system or the gameplay TargetPicker. Action buttons are refreshed
 * only when refreshActionButtons is set, and the resource meters are updated last so they reflect
 * that refresh.
 */
using UnityEngine;
using BTree;

public class TutorialConfigureBattleHudNode : BehaviourTreeNode
{
	public bool enableTimeShift = false;
	public bool showMenu = false;
	public bool showAutoPlayBtn = true;
	public bool show2xSpeedBtn = true;
	public bool showSwap = false;
	public bool showInteractionHints = false;
	public bool showBasic = false;
	public bool showEnergy = false;
	public bool showSpecial = false;
	public bool showSpecialMeters = false;
	public bool showEnergyMeters = false;
	public bool showTargetPickers = true;
	public bool showObjectiveNotifications = true;
	public bool refreshActionButtons = true;

	// Constructor
	public TutorialConfigureBattleHudNode() : base()
	{
	}

	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}
 
		GameplayScreen gameplayScreen = BlackcombServiceLocator.Get<GameplayScreen>();
		// The time shifter gets the same value twice: once as its override flag and once through
		// EnableTimeShifter.
		gameplayScreen.TimeShifter.IsEnabledOverride = enableTimeShift;
		gameplayScreen.EnableTimeShifter(enableTimeShift);
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.MenuButton, showMenu);
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.AutoPlayButton, showAutoPlayBtn);
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.Speed2xButton, show2xSpeedBtn);
		gameplayScreen.Swapper.IsEnabledOverride = showSwap;
		// showBasic, showEnergy and showSpecial map to the primary, secondary and special action
		// buttons respectively.
		gameplayScreen.BattleHud.PrimaryActionBtn.SetEnabledOverride(showBasic);
		gameplayScreen.BattleHud.SecondaryActionBtn.SetEnabledOverride(showEnergy);
		gameplayScreen.BattleHud.SpecialActionBtn.SetEnabledOverride(showSpecial);
		// One flag drives both the enemy and player energy bars, and the next pair shares
		// showSpecialMeters, so the two sides can't be set separately.
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.EnergyBarEnemy, showEnergyMeters);
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.EnergyBarPlayer, showEnergyMeters);
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.SpecialBarEnemy, showSpecialMeters);
		gameplayScreen.SetEnabledOverride(GameplayScreen.GameplayScreenElementTypes.SpecialBarPlayer, showSpecialMeters);
        InteractionManager interactionManager = BlackcombServiceLocator.Get<InteractionManager>();
		interactionManager.HintSystem.IsEnabledOverride = showInteractionHints;
		TargetPicker targetPicker = GameplayServiceLocatorHelper.Get<GameplayInputManager>().TargetPicker;
		targetPicker.IsEnabledOverride = showTargetPickers;
		gameplayScreen.EnableObjectiveNotifications(showObjectiveNotifications);
		if (refreshActionButtons)
		{
			gameplayScreen.BattleHud.RefreshActionButtons();
		}
		gameplayScreen.UpdateResourceMeters(); //Required to update the KO bar immediately (after refreshActionButtons called)
		
		return STATUS.STATE_COMPLETE;
	}
}
