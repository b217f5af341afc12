/*
 * A behaviour-tree check that completes when at least one soul item instance has a positive
 * quantity. It fails when every soul is empty or there are none.
 */
using System.Linq;
using System.Collections.Generic;
using BTree;
using online.common.services.itemtx;

public class TestCheckSoulsAvailableNode : BehaviourTreeNode
{
    public TestCheckSoulsAvailableNode() : base()
    {
    }

    public TestCheckSoulsAvailableNode(TestCheckSoulsAvailableNode node) : base(node)
    {
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestCheckSoulsAvailableNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // Entries with quantity zero or below are dropped, so an owned-but-spent soul does not
        // count.
        List<ItemInstanceDTO> souls = InventoryTools.GetAllSouls().Where(i => i.quantity > 0).ToList();
        if (souls.Count > 0)
        {
            return STATUS.STATE_COMPLETE;
        }
        return STATUS.STATE_FAILED;
    }

    public static void TryProvokeInitialEffects()
    { 

    }

}
