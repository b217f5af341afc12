/*
 * Waits for a number of milliseconds measured by a Stopwatch, returning running until the time has
 * passed and then completing once. A boolean blackboard flag restarts the wait: it is cleared on
 * read and stops the timer, so the same tick starts a fresh wait.
 */
using System;
using BTree;
using UnityEngine;
using System.Diagnostics;

[Serializable]
public class ResettableWaitNode : BehaviourTreeNode
{
    public long m_WaitMilliseconds;
	public BlackboardKey		m_TestBoolValue = new BlackboardKey();
	
	private bool _isProcessing;
	private Stopwatch _timer;
	
	public ResettableWaitNode()
	{
		_timer = new Stopwatch();
	}
	
	/// <summary>
	/// A copy of a node that was waiting gets a new stopwatch started at zero, so its wait restarts
	/// from the moment of cloning.
	/// </summary>
	public ResettableWaitNode(ResettableWaitNode node)
	{
		m_TestBoolValue = new BlackboardKey ();
		m_WaitMilliseconds = node.m_WaitMilliseconds;
		_isProcessing = node._isProcessing;
		
		m_TestBoolValue = node.m_TestBoolValue.Clone ();


		_timer = _isProcessing ? Stopwatch.StartNew () : new Stopwatch ();
	}
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{			
		// Check reset flag and response accordingly
		bool isReset = behaviourTree.GetBlackboardValue<bool>(m_TestBoolValue);
		
		if(isReset)
		{
			// Reset the 'reset' flag in blackboard
			behaviourTree.SetBlackboardEntryByType<bool> (m_TestBoolValue, false);
			Stop ();
		}

		// A wait of zero or less completes on every tick.
		if(m_WaitMilliseconds <= 0)
		{
			Stop();
            return STATUS.STATE_COMPLETE;
		}

		// The first tick only starts the timer and returns running, so any positive wait takes at
		// least two ticks. Example: a 500 ms wait ticked at 0, 300 and 520 ms returns running,
		// running, complete; the following tick starts over.
		if (!_isProcessing)
		{
			Start ();
		} else
		{
			if(_timer.ElapsedMilliseconds >= m_WaitMilliseconds )
			{
				Stop (); // stop the timer and reset it.
				return STATUS.STATE_COMPLETE;
			}
		}

		return STATUS.STATE_RUNNING;
	}

	private void Start ()
	{
		_isProcessing = true;
		_timer.Reset ();
		_timer.Start ();
	}

	private void Stop ()
	{
		_isProcessing = false;
		_timer.Stop ();
	}

    public override BehaviourTreeNode Clone()
    {
        return new ResettableWaitNode(this);
    }
}
