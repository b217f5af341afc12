/*
 * Inverts its first child's result: completion becomes failure and failure becomes completion; any
 * other status, including running, is reported as running.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class NegationDecorator: DecoratorNode
{
	public NegationDecorator() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		STATUS status = m_Children[0].Tick(behaviourTree);

		// complete task = failure
		if (status == STATUS.STATE_COMPLETE)
			return STATUS.STATE_FAILED;

		// failed task = success
		if (status == STATUS.STATE_FAILED)
			return STATUS.STATE_COMPLETE;

		// keep running
		return STATUS.STATE_RUNNING;	
	}

	/// <summary>
	/// The clone is a fresh node; there are no settings to copy.
	/// </summary>
	public override BehaviourTreeNode Clone()
	{
		return new NegationDecorator ();
	}
}
