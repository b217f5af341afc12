/*
 * Condition leaf that completes when the bool stored under m_EntryKey is true and fails when it is
 * false; copy construction and Clone give each copy its own clone of the key.
 */
using System; 

public class WorldStateTrueNode : BehaviourTreeNode
{
    public BTree.BlackboardKey m_EntryKey = new BTree.BlackboardKey(Guid.NewGuid().ToString());
  

    public WorldStateTrueNode()
        : base()
    {

    }

    public WorldStateTrueNode(WorldStateTrueNode node)
        : base(node)
    {       
        m_EntryKey = new BTree.BlackboardKey(Guid.NewGuid().ToString());
        m_EntryKey = node.m_EntryKey.Clone();
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        bool boolVal = behaviourTree.GetBlackboardValue<bool>(m_EntryKey);
        if (boolVal)
        {
            return STATUS.STATE_COMPLETE;
        }

        return STATUS.STATE_FAILED;       
    }

    public override BehaviourTreeNode Clone()
    {
        return new WorldStateTrueNode(this);
    }

}
