using System;
using BTree;
using UnityEngine;


[Serializable]
public class CountDecoratorNode: DecoratorNode
{
	public int 					m_Threshold;
	public bool					m_CountFailures;

	private int					_currentCount;

	public CountDecoratorNode() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// execute the child
		STATUS status = Child.Tick(behaviourTree);

		// if complete
		if (status == STATUS.STATE_COMPLETE || (m_CountFailures && status == STATUS.STATE_FAILED))
		{
			// check count
			if (++_currentCount < m_Threshold)
				return STATUS.STATE_RUNNING;
												
			_currentCount = 0;
			// return decorated node status
			return status;
		}
		
		// return decorated node status
		return status;
	}
}
