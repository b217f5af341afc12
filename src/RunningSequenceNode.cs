/*
 * Sequence that ticks children in order within one tick while they complete. A running child or a
 * failure resets the index. The next tick therefore starts again from the first child and re-runs
 * the children that had already completed.
 */
using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;

[Serializable]
public class RunningSequenceNode: CompositeNode
{
	private int 			m_CurrentChild;

	public RunningSequenceNode()
	{		
		m_Children = new List<BehaviourTreeNode>();
		m_CurrentChild = 0;
	}
	
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// empty sequence
		if (m_Children.Count <= 0)
			return STATUS.STATE_COMPLETE;


		// Example: with a completing child followed by a running one, each tick ticks the first
		// child again before reaching the running one; if all children complete in one tick, the
		// node completes.
		while (true)
		{
			// execute current chlid
			STATUS status = m_Children[m_CurrentChild].Tick(behaviourTree);

			// if finish
			if (status == STATUS.STATE_COMPLETE)
            {
                // move to next child
                m_CurrentChild++;

                // end of children?
                if (m_CurrentChild >= m_Children.Count)
                {
                    // reset
                    m_CurrentChild = 0;
                    return status;
                }
            }
            else  // fail or running
            {
                // running?
                if (status == STATUS.STATE_RUNNING)
                {
                	// reset
					m_CurrentChild = 0;
                    return status;
			    }

                // failed
               if (status == STATUS.STATE_FAILED)
                {
					// reset
					m_CurrentChild = 0;

                    // failed
                    return STATUS.STATE_FAILED;
                }

            }
			
		} 
	}

    /// <summary>
    /// Clone makes a fresh node that starts at the first child.
    /// </summary>
    public override BehaviourTreeNode Clone()
    {
        return new RunningSequenceNode();
    }
}
