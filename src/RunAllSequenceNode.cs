/*
 * Ticks every child in order regardless of failures and reports the combined outcome of the pass:
 * complete if every child completed, failed if any failed. A running child pauses the pass and is
 * ticked again next time, because the index is kept. The outcome is held in the inherited
 * m_ReturnStatus.
 */
using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;

[Serializable]
public class RunAllSequenceNode: CompositeNode
{
	private int 			m_CurrentChild;

	public RunAllSequenceNode()
	{		
		m_Children = new List<BehaviourTreeNode>();
		m_CurrentChild = 0;
    }
    
	public override STATUS Tick(BehaviourTree behaviourTree)
	{
        // The outcome is reset only at the start of a pass. A failure recorded before a running
        // child paused the pass therefore still counts when the pass resumes.
        if (m_CurrentChild == 0)
        {
            m_ReturnStatus = STATUS.STATE_COMPLETE;
        }
        
        if (m_Children.Count <= 0)
			return STATUS.STATE_COMPLETE;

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
                    // Example: children that complete, fail, then complete give failed, since the
                    // failure set m_ReturnStatus and later completions do not overwrite it.
                    return m_ReturnStatus;
                }
            }
            else  // fail or running
            {
                // running?
                if (status == STATUS.STATE_RUNNING)
                    return status;
                
                // failed            			
                if (status == STATUS.STATE_FAILED)
                {
                    m_ReturnStatus = status;
                    // move to next child
                    m_CurrentChild++;
                    
                    // end of children?
                    if (m_CurrentChild >= m_Children.Count)
                    {
                        // reset
                        m_CurrentChild = 0;
                        return m_ReturnStatus;
                    }
                }
            }		
		} 
	}
}
