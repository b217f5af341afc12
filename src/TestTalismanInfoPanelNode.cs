/*
 * A behaviour tree node that presses a button on a talisman info panel of the top screen.
 * actionToTake picks the panel, either the one for the equipped talisman or the other one. It also
 * picks the button: power-up actions use the power-up button and the rest use the action button.
 * Tick fails if either the panel or the named button is missing.
 */
using online.common.services.photon;
using BTree;
using UnityEngine;

public partial class TestTalismanInfoPanelNode : BehaviourTreeNode
{
    public string eventToSimulate               = PnpEventConstants.CLOSE_BUTTON;

    public TestTalismanInfoPanelNode()          
    {
        
    }

    public TestTalismanInfoPanelNode(TestTalismanInfoPanelNode node)
    {
        eventToSimulate = PnpEventConstants.CLOSE_BUTTON;
        actionToTake    = node.actionToTake;
        eventToSimulate = node.eventToSimulate;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestTalismanInfoPanelNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        UIScreen screen                 = ScreenManager.Instance.GetTopScreen();

        TalismanInfoPanel[] infoPanels  = screen.GetComponentsInChildren<TalismanInfoPanel>();
        TalismanInfoPanel targetPanel   = null;
        for (int i = 0; targetPanel == null && i < infoPanels.Length; i++)
        {
            TalismanInfoPanel panel     = infoPanels[i];
            // Equipped-side actions take the first panel with PanelForEquipped set and
            // unequipped-side ones the first without it; any other action matches no panel and
            // fails.
            if ((actionToTake == TalismanInfoPanelActions.PowerUpEquipped || actionToTake == TalismanInfoPanelActions.Remove) && panel.PanelForEquipped)
            {
                targetPanel = panel;
            }
            else if ((actionToTake == TalismanInfoPanelActions.PowerUpUnEquipped || actionToTake == TalismanInfoPanelActions.Equip) && !panel.PanelForEquipped)
            {
                targetPanel = panel;
            }
        }

        if (targetPanel == null)
        {
            return STATUS.STATE_FAILED;
        }

        string targetName;
        // e.g. Remove and Equip both press the action button, each on its own panel.
        if (actionToTake == TalismanInfoPanelActions.PowerUpEquipped || actionToTake == TalismanInfoPanelActions.PowerUpUnEquipped)
        {
            targetName  = PnpEventConstants.POWER_UP_BUTTON;
        }
        else
        {
            targetName    = PnpEventConstants.ACTION_BUTTON;
        }

        // Buttons are found as colliders among the panel's children and matched by exact game
        // object name; the first match is pressed.
        Collider[] buttons  = targetPanel.GetComponentsInChildren<Collider>();
        Component target    = null;
        for (int i = 0; i < buttons.Length && target == null; i++)
        {
            if (buttons[i].gameObject.name == targetName)
            {
                target  = buttons[i];
            }
        }

        if (target == null)
        {
            return STATUS.STATE_FAILED;
        }

        // DontRequireReceiver means the node completes even if the button has no handler for the
        // pressed message.
        target.gameObject.SendMessage(PnpEventConstants.PRESSED, SendMessageOptions.DontRequireReceiver);
        return STATUS.STATE_COMPLETE;
    }
}
