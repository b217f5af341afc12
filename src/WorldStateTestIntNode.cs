/*
 * Condition leaf that reads the int stored under m_TestValue and completes only when it equals
 * testAgainst exactly, failing otherwise.
 */
using System;

public class WorldStateTestIntNode : BehaviourTreeNode
{
    public BTree.BlackboardKey m_TestValue = new BTree.BlackboardKey(Guid.NewGuid().ToString());
    public int testAgainst;

    public WorldStateTestIntNode() : base()
    {

    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
          int returnValue = behaviourTree.GetBlackboardValue<int>(m_TestValue);
          if (returnValue == testAgainst)
          {
              return STATUS.STATE_COMPLETE;
          }

        return STATUS.STATE_FAILED;
    }
}
