/*
 * Ticks its child and discards the child's status, returning a fixed status set by two flags
 * instead.
 */
using System;
using BTree;
using UnityEngine;


[Serializable]
public class ReturnStateChildNode: DecoratorNode
{
	public bool					m_IsSuccess;
	public bool					m_IsRunning;
	
	public ReturnStateChildNode() {}

    public ReturnStateChildNode(ReturnStateChildNode node)
    {
        m_IsSuccess = node.m_IsSuccess;
        m_IsRunning = node.m_IsRunning;
    }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{	
		// execute child
		STATUS status = Child.Tick(behaviourTree);

		// m_IsRunning takes precedence: with both flags set the result is running, with only
		// m_IsSuccess set it is complete, and otherwise it is failed.
		STATUS returnStatus = (m_IsRunning
				? STATUS.STATE_RUNNING
				: m_IsSuccess
					? STATUS.STATE_COMPLETE
					: STATUS.STATE_FAILED);
			
		// return defined state
		return returnStatus;
	}

    public override BehaviourTreeNode Clone()
    {
        return new ReturnStateChildNode(this);
    }
}
