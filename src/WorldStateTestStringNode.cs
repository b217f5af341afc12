/*
 * Condition leaf that completes when the blackboard string under m_TestValue equals testAgainst by
 * string ==, an ordinal, case-sensitive comparison, and fails otherwise.
 */
using System;

public class WorldStateTestStringNode : BehaviourTreeNode {

    public BTree.BlackboardKey m_TestValue = new BTree.BlackboardKey(Guid.NewGuid().ToString());
    public string testAgainst;

    public WorldStateTestStringNode() : base() {
    }

    public override STATUS Tick(BTree.BehaviourTree behaviourTree) {

        string returnValue = behaviourTree.GetBlackboardValue<string>(m_TestValue);
        if (returnValue == testAgainst) {
            return STATUS.STATE_COMPLETE;
        }

        return STATUS.STATE_FAILED;
    }
}
