/*
 * Ticks its child repeatedly within one tick, up to a count read from the blackboard on every
 * tick.
 */
using System;
using BTree;
using UnityEngine;

[Serializable]
public class ForLoopDecorator: DecoratorNode
{
	public BlackboardKey 		m_LoopCount = new BlackboardKey();
	/// <summary>
	/// The iteration index is kept across ticks so a running child resumes the same pass, and it is
	/// reset to 0 on failure or completion. Example: count 3, child completes twice and then runs,
	/// so the index stays 2 and the next tick needs one more completion.
	/// </summary>
	private int					m_CurrentIteration;

	public ForLoopDecorator() { }
	
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		int loopCount = behaviourTree.GetBlackboardValue<int>(m_LoopCount);		
		// With a count of 0 or less the loop body never runs and the node completes.
		STATUS state = STATUS.STATE_COMPLETE;

		while(m_CurrentIteration < loopCount)
		{
			state = Child.Tick(behaviourTree);

			if (state == STATUS.STATE_RUNNING)
				return state;

			if (state == STATUS.STATE_FAILED)
			{
				m_CurrentIteration = 0;
				return STATUS.STATE_FAILED;
			}

			m_CurrentIteration ++;
		}

		m_CurrentIteration = 0;
		return state;
	}
}
