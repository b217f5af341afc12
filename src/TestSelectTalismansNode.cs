/*
 * A behaviour tree node that drives the talisman selection screen by simulating a press on the top
 * screen. For slot actions it finds the first talisman slot in the state that actionToTake calls
 * for. For the unequipped-talisman action it takes the first talisman list element instead. Tick
 * completes once the pressed message is sent and fails when no target is found.
 */
using online.common.services.photon;
using BTree;
using UnityEngine;

public partial class TestSelectTalismansNode : BehaviourTreeNode
{
    public string eventToSimulate                       = PnpEventConstants.OPEN_SCREEN;

    public TestSelectTalismansNode()            
    {
        
    }

    public TestSelectTalismansNode(TestSelectTalismansNode node)
    {
        eventToSimulate = PnpEventConstants.OPEN_SCREEN;
        actionToTake    = node.actionToTake;
        eventToSimulate = node.eventToSimulate;
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestSelectTalismansNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        UIScreen screen     = ScreenManager.Instance.GetTopScreen();

        if (actionToTake != TalismanSelectScreenActions.SelectUnequippedTalisman)
        {
            TalismanSlot.State desiredSlotState;
            // Open slot maps to AVAILABLE and locked slot to LOCKED; every other action that
            // reaches here maps to UNAVAILABLE.
            if (actionToTake == TalismanSelectScreenActions.SelectOpenSlot)
            {
                desiredSlotState = TalismanSlot.State.AVAILABLE;
            }
            else if (actionToTake == TalismanSelectScreenActions.SelectLockedSlot)
            {
                desiredSlotState = TalismanSlot.State.LOCKED;
            }
            else
            {
                desiredSlotState = TalismanSlot.State.UNAVAILABLE;
            }

            TalismanSlot[] slots  = screen.GetComponentsInChildren<TalismanSlot>();
            Component target    = null;
            // The loop stops at the first matching slot, in the order GetComponentsInChildren
            // returns them.
            for (int i = 0; i < slots.Length && target == null; i++)
            {
                TalismanSlot slot = slots[i];
                if (slot.SlotState == desiredSlotState)
                {
                    target = slot;
                }
            }

            if (target == null)
            {
                return STATUS.STATE_FAILED;
            }

            // DontRequireReceiver means a target with no handler for the message still yields
            // STATE_COMPLETE.
            target.gameObject.SendMessage(PnpEventConstants.PRESSED, SendMessageOptions.DontRequireReceiver);
            return STATUS.STATE_COMPLETE;
        }

        TalismanListElement[] listElements = screen.GetComponentsInChildren<TalismanListElement>();
        Component target2 = null;
        if (listElements.Length > 0)
        {
            // The first list element is chosen without checking its state.
            target2 = listElements[0];
        }

        if (target2 == null)
        {
            return STATUS.STATE_FAILED;
        }

        target2.gameObject.SendMessage(PnpEventConstants.PRESSED, SendMessageOptions.DontRequireReceiver);
        return STATUS.STATE_COMPLETE;
    }
}
