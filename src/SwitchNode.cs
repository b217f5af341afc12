/*
 * Ticks only the child at m_ChildIndex and passes its status through; an index below zero or past
 * the last child fails without ticking anything.
 */
using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;

[Serializable]
public class SwitchNode: CompositeNode
{
	public int 				m_ChildIndex;

	public SwitchNode()
	{		
		m_Children = new List<BehaviourTreeNode>();	
	}
	
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// child out of bound
   	    if (m_ChildIndex < 0 || m_ChildIndex >= m_Children.Count)
            return STATUS.STATE_FAILED;

		STATUS status = m_Children[m_ChildIndex].Tick(behaviourTree);	
		return status;
	}
}
