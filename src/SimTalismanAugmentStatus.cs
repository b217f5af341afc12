/*
 * A talisman augment that fires effect bundles when one agent interacts with another.
 * ProvokeEffects first points the instance ids at the source and target. It then always provokes
 * compulsoryEffectList and, only when the interaction result passes interactionResultTrigger and
 * the chance roll succeeds, effectList. Equality and hashing use only id.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using GARLETOR;
using UnityEngine;

/// <summary>
/// This SimEffectBehaviour tryies to affect other agents or modifies the current status under certain condition.
/// </summary>
[Serializable]
public class SimTalismanAugmentStatus : SimEffectBehaviour
{
	#region Fields

	public int augmentTriggerChanceOutHundred = 0;
	/// <summary>
	/// When set, ProvokeEffects returns true after a successful gated firing, which tells the
	/// caller that this use has succeeded once.
	/// </summary>
	public bool allowSingleSuccessPerUse = false;
	public bool dontCounterRevenge = false;
	[StringDropDown(typeof(SimTalismanAugmentInteractionTrigger))]
	public string interactionResultTrigger = SimTalismanAugmentInteractionTrigger.OK;
	
	[ReorderableList]
	public List<SimEffectBundle> compulsoryEffectList = new List<SimEffectBundle>();
	
	[ReorderableList]
	public List<SimEffectBundle> effectList;

	#endregion
	
	public SimTalismanAugmentStatus() : base()
	{
		// The constructor builds fresh parameters and marks this augment as a passive spawn.
		// ParentIsDOT takes isDOT as it stands at construction.
		parameters = new SimEffectVariables();
		parameters.isPassiveSpawn = true;
		parameters.ParentIsDOT = isDOT;
	}

	public SimTalismanAugmentStatus(SimTalismanAugmentStatus copyFrom) : base(copyFrom)
	{
		// The trigger is reset to OK rather than copied, so a clone starts with OK.
		interactionResultTrigger = SimTalismanAugmentInteractionTrigger.OK;
		compulsoryEffectList = new List<SimEffectBundle>();
		// Assigns the source's list references, so the clone and the source share the same bundle
		// lists, and edits through one show in the other.
		compulsoryEffectList = copyFrom.compulsoryEffectList;
		effectList = copyFrom.effectList;
		augmentTriggerChanceOutHundred = copyFrom.augmentTriggerChanceOutHundred;
		allowSingleSuccessPerUse = copyFrom.allowSingleSuccessPerUse;
		dontCounterRevenge = copyFrom.dontCounterRevenge;
	}

	#region Override
	public override SimEventBehaviour Clone()
	{
		SimTalismanAugmentStatus clone = new SimTalismanAugmentStatus(this);
		return clone;
	}
	#endregion

	public bool ProvokeEffects(BlackSimManager simManager, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent,
		int triggerChance, InteractionResultType interactionResult)
	{
		//Can be anything, not nessarily effecting coverage.
		if (compulsoryEffectList != null && compulsoryEffectList.Count > 0)
		{
			instance.selfId = sourceAgent.GetObjectId();
			instance.sourceId = sourceAgent.GetObjectId();
			instance.selfTargetId = targetAgent.GetObjectId();
			instance.sourceTargetId = targetAgent.GetObjectId();
			SimBaseStatUtils.ProvokeAllEffects(simManager, compulsoryEffectList, this);
		}
		
		//This function is call when there is an opponent target
		if (EvaluateTalismanAugmentInterationTrigger(this, interactionResult))
		{
			// Uses the triggerChance argument, not augmentTriggerChanceOutHundred, and rolls
			// through SimBaseStatUtils for the source agent.
			if (SimBaseStatUtils.ChanceTriggered(simManager, triggerChance, sourceAgent))
			{
				instance.selfId = sourceAgent.GetObjectId();
				instance.sourceId = sourceAgent.GetObjectId();
				instance.selfTargetId = targetAgent.GetObjectId();
				instance.sourceTargetId = targetAgent.GetObjectId();
				SimBaseStatUtils.ProvokeAllEffects(simManager, effectList, this);
				
				//Only success one time each use
				if(allowSingleSuccessPerUse)
					return true;
			}
		}
		// Also returned after a successful firing when allowSingleSuccessPerUse is off.
		return false;
	}

	public static bool EvaluateTalismanAugmentInterationTrigger(SimTalismanAugmentStatus talismanAugment, InteractionResultType interactionResult)
	{
		// NONPERFECT accepts OK, GOOD and PERFECT alike. Any trigger string not listed here
		// returns false.
		switch (talismanAugment.interactionResultTrigger)
		{
			case SimTalismanAugmentInteractionTrigger.ALL:
				return true;
			case SimTalismanAugmentInteractionTrigger.PERFECT:
				return interactionResult == InteractionResultType.PERFECT;
			case SimTalismanAugmentInteractionTrigger.GOOD:
				return interactionResult == InteractionResultType.GOOD;
			case SimTalismanAugmentInteractionTrigger.GOOD_AND_ABOVE:
				return interactionResult == InteractionResultType.GOOD ||
				       interactionResult == InteractionResultType.PERFECT;
			case SimTalismanAugmentInteractionTrigger.OK:
				return interactionResult == InteractionResultType.OK;
			case SimTalismanAugmentInteractionTrigger.NONPERFECT:
				return interactionResult == InteractionResultType.OK ||
				       interactionResult == InteractionResultType.GOOD ||
				       interactionResult == InteractionResultType.PERFECT;
		}
		
		return false;
	}

	public override bool Equals(object obj)
	{
		var other = obj as SimTalismanAugmentStatus;
		if (other == null) return false;
		// Two augments with the same id are equal whatever their other fields, and GetHashCode
		// returns that id to match.
		return other.id == id;
	}

	public override int GetHashCode()
	{
		return id;
	}
}
