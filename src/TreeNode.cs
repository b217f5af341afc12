/*
 * Ticks the behaviour tree held in m_Tree and returns its status; the tree passed to Tick is not
 * used.
 */
using System;
using BTree;
using UnityEngine;


[Serializable]
public class TreeNode: BehaviourTreeNode
{
	public BehaviourTree	m_Tree;

	public TreeNode () {	}

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// tick sub tree
		return m_Tree.Tick();				
	}
}
