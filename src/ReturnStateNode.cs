/*
 * Leaf that returns a fixed status set by two flags, without touching the blackboard.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class ReturnStateNode: BehaviourTreeNode
{
	public bool					m_IsSuccess;
	public bool					m_IsRunning;

	public ReturnStateNode() { }

	public ReturnStateNode(ReturnStateNode node)
	{
		m_IsSuccess = node.m_IsSuccess;
		m_IsRunning = node.m_IsRunning;
	}

	/// <summary>
	/// Unlike ReturnStateChildNode, m_IsSuccess is checked first here, so with both flags set the
	/// result is complete; running needs m_IsRunning alone.
	/// </summary>
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// return status
		if(m_IsSuccess)
			return STATUS.STATE_COMPLETE;
		else
		if(m_IsRunning)
			return STATUS.STATE_RUNNING;
			
		return STATUS.STATE_FAILED;
	}

    public override BehaviourTreeNode Clone()
    {
        return new ReturnStateNode(this);
    }
}
