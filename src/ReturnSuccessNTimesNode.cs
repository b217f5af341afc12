/*
 * Leaf that counts down an integer blackboard entry, completing while the decremented value stays
 * at zero or above. When the value would drop below zero, the count is reloaded from bbCountInit
 * and the node fails.
 */
using System;
using BTree;
using UnityEngine;


[Serializable]
public class ReturnSuccessNTimesNode: BehaviourTreeNode
{
	public BlackboardKey 		bbCountInit = new BlackboardKey();
	public BlackboardKey 		bbCount = new BlackboardKey();

	/// <summary>
	/// When true, the next tick completes without reading or writing the count and clears the flag.
	/// </summary>
	private bool				_isFirstTime;

	public ReturnSuccessNTimesNode() { }

    public ReturnSuccessNTimesNode(ReturnSuccessNTimesNode node)
    {
        bbCountInit = new BlackboardKey();
        bbCount = new BlackboardKey();
        bbCountInit = node.bbCountInit.Clone();
        bbCount = node.bbCount.Clone();
    }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		if(_isFirstTime)
		{
			_isFirstTime = false;
			return STATUS.STATE_COMPLETE;
		}
											
		// Example: a count of 2 ticks to 1 and completes, then to 0 and completes; next, -1 is
		// replaced by the initial value and the tick fails.
		int count = behaviourTree.GetBlackboardValue<int>(bbCount) - 1;
		STATUS m_ReturnStatus = STATUS.STATE_COMPLETE;

		if (count < 0)
		{
			count = behaviourTree.GetBlackboardValue<int>(bbCountInit);
			m_ReturnStatus = STATUS.STATE_FAILED;
		}
	
		behaviourTree.SetBlackboardEntryByType<int>(bbCount, count);            
	
		return m_ReturnStatus;
	}

    public override BehaviourTreeNode Clone()
    {
        return new ReturnSuccessNTimesNode(this);
    }
}
