/*
 * Gates its child on a boolean blackboard entry: the child is ticked, and its status passed
 * through, only when the entry equals m_IsEnterOnTrue.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class EnterOnWorldCheckNode : DecoratorNode
{
	public BlackboardKey		m_EntryKey = new BlackboardKey();
	public bool					m_IsEnterOnTrue;
	public bool					m_ReturnSuccessOnNotEntry;
	public bool					m_ReturnRunningOnNotEntry;

	public EnterOnWorldCheckNode() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		bool enter = behaviourTree.GetBlackboardValue<bool>(m_EntryKey);

		if (enter == m_IsEnterOnTrue)
		{
			STATUS status = Child.Tick(behaviourTree);
			return status;
		}

		// When the gate is closed, m_ReturnSuccessOnNotEntry wins over m_ReturnRunningOnNotEntry;
		// with neither set the node fails.
		if (m_ReturnSuccessOnNotEntry)
			return STATUS.STATE_COMPLETE;

		if (m_ReturnRunningOnNotEntry)
			return STATUS.STATE_RUNNING;

		return STATUS.STATE_FAILED;
	}
}
