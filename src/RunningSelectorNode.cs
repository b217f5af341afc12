/*
 * Selector that tries children in order within one tick until one does not fail. Completion and
 * running both reset the index to the first child, so each new tick re-evaluates from the top
 * instead of resuming the running child. If every child fails, the node fails.
 */
using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;

[Serializable]
public class RunningSelectorNode: CompositeNode
{
	int						m_CurrentChild;

	public RunningSelectorNode()
	{		
		m_Children = new List<BehaviourTreeNode>();	
		m_CurrentChild = 0;
	}

	/// <summary>
	/// Copies the current index but starts with an empty child list.
	/// </summary>
	public RunningSelectorNode(RunningSelectorNode node)
    {				
		m_Children = new List<BehaviourTreeNode>();			
		m_CurrentChild = node.m_CurrentChild;
	}

	public override STATUS Tick(BehaviourTree behaviourTree)
	{	
		// empty selector
		if (m_Children.Count == 0)
			return STATUS.STATE_COMPLETE;
										
		// Example: with children that fail, run, then complete, each tick ticks the first two and
		// returns running; the third child is not reached while the second keeps running.
		while(true)
		{				
			// execute current child
			STATUS status = m_Children[m_CurrentChild].Tick(behaviourTree);
				
			//if completed
			if (status == STATUS.STATE_COMPLETE)
            {
				// reset
				m_CurrentChild = 0;
					
				// completed
				return STATUS.STATE_COMPLETE;
      	    }

      	    //if still running
      	    if (status == STATUS.STATE_RUNNING)
            {            	     
				// reset
				m_CurrentChild = 0;
					
                // return running
                return STATUS.STATE_RUNNING;
            }

      	    // if failed
      	    if (status == STATUS.STATE_FAILED)
            {
                // move to next child
                m_CurrentChild++;
                    
                // all children failed?
                if (m_CurrentChild >= m_Children.Count)
                {
                    m_CurrentChild = 0;
                        
                    // failed
                    return STATUS.STATE_FAILED;
                }	       	   
            }            
		}		
	}

    /// <summary>
    /// Clone builds a fresh node rather than using the copy constructor, so the clone starts at the
    /// first child.
    /// </summary>
    public override BehaviourTreeNode Clone()
    {
        return new RunningSelectorNode();
    }
}
