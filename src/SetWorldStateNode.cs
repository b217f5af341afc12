/*
 * Leaf that stores m_EntryValue, whatever object it holds, under its key and completes on every
 * tick.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class SetWorldStateNode: BehaviourTreeNode
{
	public BlackboardKey	m_EntryKey = new BlackboardKey();
	public object			m_EntryValue;

	public SetWorldStateNode() {	}

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		behaviourTree.SetBlackboardEntry(m_EntryKey, m_EntryValue);
		return STATUS.STATE_COMPLETE;
	}
}
