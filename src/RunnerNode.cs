using System;
using BTree;
using UnityEngine;

[Serializable]
public class RunnerNode: DecoratorNode
{
	public RunnerNode() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{		
		// empty
		if (m_Children.Count <= 0)
			return STATUS.STATE_COMPLETE;

		// execute child
		STATUS status = Child.Tick(behaviourTree);

		// running
		return STATUS.STATE_RUNNING;
	}

    public override BehaviourTreeNode Clone()
    {
        return new RunnerNode();
    }
}
