/*
 * Cycles through its children in order, wraps back to the first, and keeps the current index
 * across ticks. m_UntilSuccess decides which outcome ends the cycle. When it is set, the first
 * child that completes ends it with success, and failures move on. When it is clear, a failure
 * ends it, and completions move on.
 */
using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;


[Serializable]
public class LoopNode: CompositeNode
{
	[BehaviourTreeHideInInspector]
	public int					_currentChild;
    public bool                 m_UntilSuccess;

	public LoopNode()
	{	
		m_Children = new List<BehaviourTreeNode>();
	}

    /// <summary>
    /// Copy constructor starts with an empty child list and copies the flag and the current index.
    /// </summary>
    public LoopNode(LoopNode node)
    {
        m_Children = new List<BehaviourTreeNode>();
        m_UntilSuccess = node.m_UntilSuccess;
        _currentChild = node._currentChild;
    }

	/// <summary>
	/// A full pass that wraps back to index 0 without a deciding result returns running. With
	/// m_UntilSuccess clear, the node therefore never reports completion. Example: three children
	/// that all complete advance the index to 1, then 2, then 0, and the tick returns running.
	/// </summary>
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// empty selector
		if (m_Children.Count <= 0)
			return STATUS.STATE_COMPLETE;

		// while...
		while (true)
		{
			// execute current chlid
			STATUS status = m_Children[_currentChild].Tick(behaviourTree);
			
			// if finish
            if (status == STATUS.STATE_COMPLETE)
            {

                if (m_UntilSuccess)
                {
                    _currentChild = 0;
                    return status;
                }

                // next child in line but loop
                _currentChild = (_currentChild + 1) % m_Children.Count;                
            }
            else  // fail or running
            {
                // running?
                if (status == STATUS.STATE_RUNNING)
                    return status;

                // failure?
                if (status == STATUS.STATE_FAILED)
                {
                    // With m_UntilSuccess clear, a failure resets to the first child so the next
                    // cycle starts over; otherwise it only advances.
                    if (!m_UntilSuccess)
                    {
                        // reset
                        _currentChild = 0;

                        // failed
                        return status;
                    }
                    else
                        _currentChild = (_currentChild + 1) % m_Children.Count;
                }
            }		

            // a whole pass without a result: go on next tick
            if (_currentChild == 0)
                return STATUS.STATE_RUNNING;
		} 
	}

    public override BehaviourTreeNode Clone()
    {
        return new LoopNode(this);
    }
}
