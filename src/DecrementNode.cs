/*
 * Adds a fixed offset to an integer blackboard entry in one tick and always reports completion;
 * with the default offset of -1, an entry holding 5 becomes 4.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class DecrementNode: BehaviourTreeNode
{
	public BlackboardKey 		m_EntryKey = new BlackboardKey();		
	public int                  m_Offset = -1;

	public DecrementNode() { }

	/// <summary>
	/// Copy constructor used by Clone; it gives the copy its own cloned key and the same offset.
	/// </summary>
	public DecrementNode(DecrementNode node)
	{
		m_EntryKey = new BlackboardKey();
		m_Offset = -1;

		m_EntryKey = node.m_EntryKey.Clone();
		m_Offset = node.m_Offset;
	}

	public override STATUS Tick(BehaviourTree behaviourTree)
	{            
		int val = behaviourTree.GetBlackboardValue<int>(m_EntryKey) + m_Offset;
		behaviourTree.SetBlackboardEntryByType<int>(m_EntryKey, val);	

		return STATUS.STATE_COMPLETE;
	}

    public override BehaviourTreeNode Clone()
    {
        return new DecrementNode(this);
    }
}
