/*
 * Tutorial step that passes showBasic, showEnergy and showSpecial to the primary, secondary and
 * special action buttons of the registered GameplayScreen's battle HUD, then completes; all three
 * flags default to false.
 */
using UnityEngine;
using BTree;
using Lornetro;

public class TutorialHideBattleActionButtonsNode : BehaviourTreeNode
{
    public bool showBasic;
    public bool showEnergy;
    public bool showSpecial;


    public TutorialHideBattleActionButtonsNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        GameplayScreen gameplayScreen = BlackcombServiceLocator.Get<GameplayScreen>();
        gameplayScreen.BattleHud.PrimaryActionBtn.SetEnabledOverrideAndAlpha(showBasic);
        gameplayScreen.BattleHud.SecondaryActionBtn.SetEnabledOverrideAndAlpha(showEnergy);
        gameplayScreen.BattleHud.SpecialActionBtn.SetEnabledOverrideAndAlpha(showSpecial);
        return STATUS.STATE_COMPLETE;
    }
}
