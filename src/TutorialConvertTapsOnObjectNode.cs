/*
 * Reads the object stored on the blackboard under TargetGameObject and sets its click-block
 * override from convertInputsToTapEvents. A TalismanEffectSlot takes priority over a TeamSlot. If
 * no GameObject is stored, the node completes without changing anything. A target with neither
 * component fails.
 */
using UnityEngine;
using BTree;

public class TutorialConvertTapsOnObjectNode : BehaviourTreeNode
{
	public bool convertInputsToTapEvents;

	// The found target game object
	// returns null when game object could not be found
	public BlackboardKey m_TargetGameObject = new BlackboardKey( "TargetGameObject" );

	// Constructor
	public TutorialConvertTapsOnObjectNode() : base()
	{
	}
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{
		}

		GameObject targetObject = behaviourTree.GetBlackboardValue<object>(this.m_TargetGameObject) as GameObject;
		if (targetObject == null)
		{
			return STATUS.STATE_COMPLETE;
		}

		TalismanEffectSlot talEffect = targetObject.GetComponent<TalismanEffectSlot>();
		TeamSlot teamslots = targetObject.GetComponent<TeamSlot>();
		if (talEffect != null)
		{
			talEffect.clickBlockedOverride = convertInputsToTapEvents;
		} else if (teamslots != null)
		{
			teamslots.clickBlockedOverride = convertInputsToTapEvents;
		} else
		{
			return STATUS.STATE_FAILED;
		}
		
		return STATUS.STATE_COMPLETE;
	}
}
