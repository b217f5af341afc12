/*
 * Condition leaf that completes when the blackboard object under m_EntryKey is non-null and Equals
 * m_EntryValue. A null read always fails, and boxed numbers match only when both type and value
 * agree.
 */
using System;

public class WorldStateTestValueNode : BehaviourTreeNode
{
    public BTree.BlackboardKey m_EntryKey = new BTree.BlackboardKey(Guid.NewGuid().ToString());
    public object m_EntryValue;

    public WorldStateTestValueNode() : base()
    {

    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
          object val = behaviourTree.GetBlackboardValue<object>(m_EntryKey);
          if (val != null && val.Equals(m_EntryValue))
          {
              return STATUS.STATE_COMPLETE;
          }
          
        return STATUS.STATE_FAILED;
    }
}
