/*
 * Lets its child be entered once, guarded by an integer blackboard flag; once the flag is
 * positive, every tick reports completion without ticking the child.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class EnterOnceDecoratorNode : DecoratorNode
{
	public BlackboardKey		            m_EntryKey = new BlackboardKey();		

	public EnterOnceDecoratorNode() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		int hasExecuted = behaviourTree.GetBlackboardValue<int>(m_EntryKey);
		if (hasExecuted > 0)			
			return STATUS.STATE_COMPLETE;

		// The flag is written before the child ticks, so a child that returns running or failed on
		// its first tick is not ticked again; the next tick returns complete.
		behaviourTree.SetBlackboardEntry(m_EntryKey,1);
		
		// execute the child
		STATUS status = Child.Tick(behaviourTree);
		return status;
	}

    public override BehaviourTreeNode Clone()
    {
        return new EnterOnceDecoratorNode() { m_EntryKey = m_EntryKey.Clone() };
    }
}
