/*
 * Feeds each element of a list stored in the blackboard to its child: each element is written to
 * m_DataToKey and the child is ticked once per element, all within a single tick.
 */
using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;

[Serializable]
public class ListDataDecorator: DecoratorNode
{
	public BlackboardKey 		m_DataKey = new BlackboardKey();
	public BlackboardKey		m_DataToKey = new BlackboardKey();
	public bool			m_ClearItemOnFinish;

	public ListDataDecorator() { }

    public ListDataDecorator(ListDataDecorator node)
    {
        m_DataKey = new BlackboardKey();
        m_DataToKey = new BlackboardKey();
        m_DataKey = node.m_DataKey.Clone();
        m_DataToKey = node.m_DataToKey.Clone();
        m_ClearItemOnFinish = node.m_ClearItemOnFinish;
    }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		IList<object> parameters = behaviourTree.GetBlackboardValue<IList<object>>(m_DataKey);

		// A null list means there is nothing to process, and the node reports success.
		if (parameters == null)
		{
			return STATUS.STATE_COMPLETE;
		}
	
		foreach(object dt in parameters)
		{
			behaviourTree.SetBlackboardEntry(m_DataToKey, dt); 
			// The child's status is not checked, so a running or failed child does not stop the
			// loop, and the node completes either way.
			STATUS state = Child.Tick(behaviourTree);
		}

		// Clearing the source entry means the next tick finds null and completes at once, until
		// something stores a new list.
		behaviourTree.SetBlackboardEntry(m_DataKey, null);
		
		return STATUS.STATE_COMPLETE;
	}

    public override BehaviourTreeNode Clone()
    {
        return new ListDataDecorator(this);
    }
}
