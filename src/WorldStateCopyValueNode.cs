/*
 * Behaviour-tree leaf that copies the blackboard value under one key to another key and always
 * completes. Each key defaults to a fresh GUID name, and copies clone the source node's keys.
 */
using System;

public class WorldStateCopyValueNode : BehaviourTreeNode
{
    public BTree.BlackboardKey m_SourceValue = new BTree.BlackboardKey(Guid.NewGuid().ToString());
    public BTree.BlackboardKey m_TargetValue = new BTree.BlackboardKey(Guid.NewGuid().ToString());
 
    public WorldStateCopyValueNode() : base()
    {

    }

    public WorldStateCopyValueNode(WorldStateCopyValueNode node)
        : base(node)
    {
        m_SourceValue = new BTree.BlackboardKey(Guid.NewGuid().ToString());
        m_TargetValue = new BTree.BlackboardKey(Guid.NewGuid().ToString());
        m_SourceValue = node.m_SourceValue.Clone();
        m_TargetValue = node.m_TargetValue.Clone();   
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        //copy value
        object value = behaviourTree.GetBlackboardValue<object>(m_SourceValue);
        // The read is typed as object, so any stored type passes through, and whatever it returns,
        // null included, goes to the target key.
        behaviourTree.SetBlackboardEntry(m_TargetValue, value);
        return STATUS.STATE_COMPLETE;
    }

    public override BehaviourTreeNode Clone()
    {
        return new WorldStateCopyValueNode(this);
    }
}
