/*
 * Ticks its child once for each element of an object array in the blackboard, writing the current
 * element to m_LoopObjectKey before each tick.
 */
using System;
using BTree;
using UnityEngine;


[Serializable]
public class LoopDataDecorator: DecoratorNode
{
	public BlackboardKey 		m_EntryKey = new BlackboardKey();
	public BlackboardKey		m_LoopObjectKey = new BlackboardKey();
	public bool					m_FailOnChildFailed;

	public LoopDataDecorator() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{		
		object[] loopObjects = behaviourTree.GetBlackboardValue<object[]>(m_EntryKey);	

		foreach(object ob in loopObjects)
		{
			behaviourTree.SetBlackboardEntry(m_LoopObjectKey, ob);
			STATUS status = Child.Tick(behaviourTree);

			// A failed child stops the pass only when m_FailOnChildFailed is set; running children
			// never stop it, and otherwise the node completes.
			if (m_FailOnChildFailed && status == STATUS.STATE_FAILED)			
				return STATUS.STATE_FAILED;			
		}

		return STATUS.STATE_COMPLETE;
	}
}
