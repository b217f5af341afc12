/*
 * Leaf that writes m_IsTrue to a boolean blackboard entry and completes on every tick.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class SetWorldStateBoolNode : BehaviourTreeNode
{
    public BlackboardKey m_EntryKey = new BlackboardKey();
    public bool m_IsTrue;

	public SetWorldStateBoolNode() { }

    /// <summary>
    /// Copy constructor gives the copy its own cloned key and the same value.
    /// </summary>
    public SetWorldStateBoolNode(SetWorldStateBoolNode node)
    {
        m_EntryKey = new BlackboardKey();
        m_EntryKey = node.m_EntryKey.Clone();
        m_IsTrue = node.m_IsTrue;
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        behaviourTree.SetBlackboardEntryByType<bool>(m_EntryKey, m_IsTrue);
        return STATUS.STATE_COMPLETE;
    }

    public override BehaviourTreeNode Clone()
    {
        return new SetWorldStateBoolNode(this);
    }
}
