/*
 * A behaviour-tree check that completes when the player holds at least as many items of definition
 * 3003 as the active quest's revive battle cost, and fails otherwise.
 */
using BTree;
using Lornetro;
using online.common.services.itemtx;

public class TestCheckReviveShardsNode : BehaviourTreeNode
{
    public TestCheckReviveShardsNode() : base()
    {
    }

    public TestCheckReviveShardsNode(TestCheckReviveShardsNode node) : base(node)
    {
    }

    public override BehaviourTreeNode Clone()
    {
        return new TestCheckReviveShardsNode(this);
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        // check for revive shards before starting battle.
        ItemInstanceDTO reviveShard = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3003L);
        // A missing item counts as zero. For example, a cost of 2 with 1 held fails, and 2 held
        // completes.
        int shardTotal = reviveShard != null ? reviveShard.quantity : 0;
        var tunableObjects = GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.Quest);
        // The active quest id is used directly as an index into the tunable quest list, so the
        // list order must line up with quest ids. The as-cast yields null for any other object
        // type.
        var targetQuest = tunableObjects[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as Lornetro.SimQuestDefinition;
        if (shardTotal < targetQuest.reviveBattleCost)
        {
            return STATUS.STATE_FAILED;
        }
        return STATUS.STATE_COMPLETE;
    }

}
