/*
 * Condition leaf that completes when the int stored under m_TestKeyHash is strictly below
 * m_Threshold and fails otherwise; copies clone the key and threshold.
 */
using System;

public class WorldStateTestThreshold : BehaviourTreeNode
{
    public BTree.BlackboardKey m_TestKeyHash = new BTree.BlackboardKey(Guid.NewGuid().ToString());
    public int m_Threshold;
    
 
    public WorldStateTestThreshold() : base()
    {

    }

    public WorldStateTestThreshold(WorldStateTestThreshold node)
        : base(node)
    {
        m_TestKeyHash = new BTree.BlackboardKey(Guid.NewGuid().ToString());
        m_TestKeyHash = node.m_TestKeyHash.Clone();
        m_Threshold = node.m_Threshold;
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
          int iStored = behaviourTree.GetBlackboardValue<int>(m_TestKeyHash);
          // With a threshold of 10, a stored 9 completes and a stored 10 fails.
          if (iStored < m_Threshold)
          {
              return STATUS.STATE_COMPLETE;
          }
        
        return STATUS.STATE_FAILED;
    }

    public override BehaviourTreeNode Clone()
    {
        return new WorldStateTestThreshold(this);
    }
}
