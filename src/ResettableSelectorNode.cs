using System;
using System.Collections.Generic;
using BTree;
using UnityEngine;

[Serializable]
public class ResettableSelectorNode: CompositeNode
{
	private int					m_CurrentChild;	

    public BlackboardKey		m_TestBoolValue = new BlackboardKey();
	public bool checkResetBeforeTick = false;

	public ResettableSelectorNode()
	{		
		m_Children = new List<BehaviourTreeNode>();	
		m_CurrentChild = 0;
	}

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		// empty selector
		if (m_Children.Count <= 0)
			return STATUS.STATE_COMPLETE;

		while (true)
		{
			// execute current chlid
			STATUS status = STATUS.STATE_COMPLETE;
				
			if(checkResetBeforeTick == false)
				status = m_Children[m_CurrentChild].Tick(behaviourTree);
			
			// Check reset flag and response accordingly
			bool isReset = behaviourTree.GetBlackboardValue<bool>(m_TestBoolValue);
			
			if(isReset)			
			{
				// Reset the 'reset' flag in blackboard
				behaviourTree.SetBlackboardEntryByType<bool> (m_TestBoolValue, false);
	
				// Move back to first child
				m_CurrentChild = 0;			
				continue;
			}

			// execute current chlid
			if(checkResetBeforeTick)
				status = m_Children[m_CurrentChild].Tick(behaviourTree);
			
			// if finish
			switch(status)
			{
			case STATUS.STATE_COMPLETE: 
				// reset
				m_CurrentChild = 0;	
				return STATUS.STATE_COMPLETE;	
        
			case STATUS.STATE_RUNNING:
				return status;

			case STATUS.STATE_FAILED:
				// next child in line
				m_CurrentChild ++;

				// all children done?
				if (m_CurrentChild >= m_Children.Count)
				{
					// reset
					m_CurrentChild = 0;

					// failed
					return status;
				}
				break;
			}	
		} 
	}
}
