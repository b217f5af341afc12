/*
 * A behaviour tree node that drives the team selection screen on the top screen. For deselect
 * actions it presses an ally-side team slot that is showing a character. For the other actions it
 * presses the first character list element able to fill an empty ally-side slot. Eddie actions
 * work on the Eddie agent type and all others on the Ally type. Tick fails when no slot or
 * character matches and completes once the pressed message is sent.
 */
using online.common.services.photon;
using Lornetro;
using BTree;
using Game.UI;
using UnityEngine;

public partial class TestSelectTeamSlotButtonNode : BehaviourTreeNode
{
    public string eventToSimulate       = PnpEventConstants.OPEN_SCREEN;

    public TestSelectTeamSlotButtonNode()
    {
        
    }

    public TestSelectTeamSlotButtonNode(TestSelectTeamSlotButtonNode node)
    {
        eventToSimulate = PnpEventConstants.OPEN_SCREEN;
        actionToTake    = node.actionToTake;
        eventToSimulate = node.eventToSimulate;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestSelectTeamSlotButtonNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        UIScreen screen     = ScreenManager.Instance.GetTopScreen();

        if (actionToTake == TeamSelectScreenActions.SelectEddie || actionToTake == TeamSelectScreenActions.DeselectEddie)
        {
            // slotTypeToSelect is assigned on every Tick before either branch reads it, so no
            // value carries over between ticks.
            slotTypeToSelect    = SimAgentTypes.Eddie;
        }
        else
        {
            slotTypeToSelect    = SimAgentTypes.Ally;
        }

        if (actionToTake == TeamSelectScreenActions.DeselectEddie || actionToTake == TeamSelectScreenActions.DeselectAlly)
        {
            TeamSlot[] slots    = screen.GetComponentsInChildren<TeamSlot>();
            Component target    = null;
            for (int i = 0; i < slots.Length && target == null; i++)
            {
                TeamSlot slot = slots[i];
                // A deselect target must be on the ally side, match the wanted type and currently
                // show a character; the first such slot is pressed.
                if (slot.SlotPlayerType == TeamSlot.PlayerType.ALLY && slot.SlotType == slotTypeToSelect && slot.IsDisplayingChar)
                {
                    target = slot;
                }
            }

            if (target == null)
            {
                return STATUS.STATE_FAILED;
            }

            target.gameObject.SendMessage(PnpEventConstants.PRESSED, SendMessageOptions.DontRequireReceiver);
            return STATUS.STATE_COMPLETE;
        }

        // A character is looked for only when a matching empty ally slot exists, so a full team
        // fails here rather than pressing a character.
        if (!EmptySlotAvailable(slotTypeToSelect))
        {
            return STATUS.STATE_FAILED;
        }
        
        CharacterListElement[] charListElements = screen.GetComponentsInChildren<CharacterListElement>();
        Component target2   = null;
        for (int i = 0; i < charListElements.Length && target2 == null; i++)
        {
            CharacterListElement elm = charListElements[i];
            // A character qualifies if it is not selected, is selectable, has the wanted agent
            // type and costs no more than the remaining party cost, e.g. cost 3 against 2
            // remaining is skipped. The cast throws if the top screen is not a
            // TeamSelectionScreen.
            if (!elm.CharModel.selected && elm.CharModel.selectable && elm.CharModel.pCharModel.AgentType == slotTypeToSelect && elm.CharModel.pCharModel.PartyCost <= ((TeamSelectionScreen)screen).PartyCostRemaining)
            {
                target2 = elm;
            }
        }

        if (target2 == null)
        {
            return STATUS.STATE_FAILED;
        }

        target2.gameObject.SendMessage(PnpEventConstants.PRESSED, SendMessageOptions.DontRequireReceiver);
        return STATUS.STATE_COMPLETE;
    }

    private bool EmptySlotAvailable(SimAgentTypes slotTypeToSelect)
    {
        // Reads the top screen again rather than taking the one Tick already holds.
        UIScreen screen     = ScreenManager.Instance.GetTopScreen();
        TeamSlot[] teamSlots= screen.GetComponentsInChildren<TeamSlot>();

        for (int i = 0; i < teamSlots.Length; i++)
        {
            TeamSlot slot = teamSlots[i];
            if (slot.SlotPlayerType == TeamSlot.PlayerType.ALLY && slot.SlotType == slotTypeToSelect && !slot.IsDisplayingChar)
            {
                return true;
            }
        }

        return false;
    }
}
