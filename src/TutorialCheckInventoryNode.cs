/*
 * Tutorial node that counts the player's items and compares the count with quantityRequired using
 * the configured comparer. It counts either the item instances in slot slotId or the quantity of
 * item definition itemDefId. A match completes and anything else fails.
 */
using System.Collections.Generic;
using BehaviourTreeInternal;
using BTree;

    public partial class TutorialCheckInventoryNode : BehaviourTreeNode
    {
        public int itemDefId;
        public int slotId;
        public int quantityRequired;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            int itemInvQeuantity = 0;

            switch (typeCheck)
            {
                case TypeCheck.SlotId:
                    // For a slot the count is the number of item instances, not their summed
                    // quantity. The int slot id is widened to the long slot number that the client
                    // call takes.
                    long slotNo = this.slotId;
                    var itemDefInstanceThing = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstancesFromSlotNo(slotNo);
                    itemInvQeuantity = itemDefInstanceThing.Count;
                    break;
                case TypeCheck.ItemDefId:
                // Any typeCheck other than SlotId counts by item definition.
                default:
                    itemInvQeuantity = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(itemDefId);
                    break;
            }

            // Example: quantityRequired 3 with Less completes for 0 to 2 items and fails at 3. A
            // comparer outside these three cases always fails.
            switch (comparer)
            {
                case Comparer.Equal:
                    if (itemInvQeuantity == quantityRequired)
                    {
                        return STATUS.STATE_COMPLETE;
                    }
                    break;

                case Comparer.Less:
                    if (itemInvQeuantity < quantityRequired)
                    {
                        return STATUS.STATE_COMPLETE;
                    }
                    break;

                case Comparer.More:
                    if (itemInvQeuantity > quantityRequired)
                    {
                        return STATUS.STATE_COMPLETE;
                    }
                    break;
            }

            return STATUS.STATE_FAILED;
        }
    }
