/*
 * Tutorial node with three modes, tried in this order. It can find the first available talisman
 * slot on the inventory screen and store it on the blackboard. It can check whether any talisman
 * is equipped. Otherwise it checks that the first instance of itemDefId is equipped exactly when
 * isEquiped is set. A talisman counts as equipped when its item slot id is one of the fixed ids
 * 101 to 106.
 */
using BehaviourTreeInternal;
using BTree;
using TalviNia;
using online.common.services.itemtx;
using UnityEngine;


public class TutorialCheckTalismanNode : BehaviourTreeNode
{
    public int itemDefId;
    public bool isEquiped = false;
    public bool checkFirstUnequipedSlot = false;
    public bool checkIfAnyTalismanEquiped = false;

    public BlackboardKey m_TargetGameObject = new BlackboardKey("");

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (checkFirstUnequipedSlot)
        {
            InventoryScreen invScreen = ServiceLocator.Get<InventoryScreen>();
            // With no inventory screen, or no slot in the AVAILABLE state, the node fails and
            // leaves the blackboard entry unchanged.
            if (invScreen == null)
                return STATUS.STATE_FAILED;

            foreach (TalismanSlot talismanSlot in invScreen.CharacterPanel.TalismanPanel.TalismanSlots)
            {
                if (talismanSlot.SlotState == TalismanSlot.State.AVAILABLE)
                {
                    // Only the first available slot in panel order is stored, and the search stops
                    // there.
                    behaviourTree.SetBlackboardEntryByType<object>(m_TargetGameObject, talismanSlot.gameObject);
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }

        if (checkIfAnyTalismanEquiped)
        {
            foreach (ItemInstanceDTO talisman in InventoryTools.GetAllTalisman())
            {
                if (IsTalismanEquiped(talisman))
                {
                    return STATUS.STATE_COMPLETE;
                }
            }
            return STATUS.STATE_FAILED;
        }
        else
        {
            ItemInstanceDTO item = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(itemDefId);
            bool result = false;

            // A missing item counts as not equipped, so isEquiped false completes when the player
            // owns no instance of itemDefId.
            if (item != null)
            {
                result = IsTalismanEquiped(item);
            }

            // Example: isEquiped true with the item in slot 103 completes; the same item in any
            // slot outside 101 to 106 fails.
            if (isEquiped == result)
            {
                return STATUS.STATE_COMPLETE;
            }

            return STATUS.STATE_FAILED;
        }
    }

    private bool IsTalismanEquiped(ItemInstanceDTO talismanInstance)
    {
        // Equipped means the instance's slot id is one of the six values 101 through 106; every
        // other id counts as unequipped.
        return talismanInstance.itemSlot_id == 101L ||
               talismanInstance.itemSlot_id == 102L ||
               talismanInstance.itemSlot_id == 103L ||
               talismanInstance.itemSlot_id == 104L ||
               talismanInstance.itemSlot_id == 105L ||
               talismanInstance.itemSlot_id == 106L;
    }
}
