/*
 * An effect that runs TriggerLogic at the point chosen by triggerTime: on invoke, in OnUpdate for
 * TurnEnd, on expiry, or from an event trigger. Both TriggerLogic overloads return true here and
 * serve as hooks for subclasses. Each override makes its trigger check before calling the base, so
 * the base duration handling and events still run afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using GARLETOR;

[Serializable]
public class SimEffectTriggerByBehaviour : SimEffectBehaviour, IEffectBundleOwner
{
	[ReorderableList]
	public List<SimEffectBundle> resultEffects;
	[StringDropDown(typeof(EffectTriggerTime))]
	public string triggerTime = EffectTriggerTime.TurnStart;
	public bool expireAfterTrigger = true;

	public SimEffectTriggerByBehaviour()
	{
	}

	public SimEffectTriggerByBehaviour(SimEffectTriggerByBehaviour copyFrom) : base(copyFrom)
	{
		triggerTime = EffectTriggerTime.TurnEnd;
		expireAfterTrigger = true;

		// resultEffects is assigned by reference, so a clone shares the same bundle list as its
		// source.
		resultEffects = copyFrom.resultEffects;
		triggerTime = copyFrom.triggerTime;
		expireAfterTrigger = copyFrom.expireAfterTrigger;
	}

	IList<SimEffectBundle> IEffectBundleOwner.EffectBundles => resultEffects;

	public override SimEventBehaviour Clone()
	{
		return new SimEffectTriggerByBehaviour(this);
	}

	public override void OnInvoke(BlackSimManager simManager)
	{
		if (triggerTime == EffectTriggerTime.OnInvoke)
		{
			TriggerLogic(simManager);
		}
		base.OnInvoke(simManager);
	}

	public override SimEventState OnUpdate(BlackSimManager simManager)
	{
		// Runs before base.OnUpdate, so the trigger sees the duration before this tick's
		// decrement.
		if (triggerTime == EffectTriggerTime.TurnEnd)
		{
			TriggerLogic(simManager);
		}
		return base.OnUpdate(simManager);
	}

	public override void OnExpire(BlackSimManager simManager)
	{
		if (triggerTime == EffectTriggerTime.OnExpire)
		{
			TriggerLogic(simManager);
		}

		base.OnExpire(simManager);
	}
	public virtual bool TriggerLogic(BlackSimManager simManager)
	{
		return true;
	}

	public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager,
		string triggerType, SimPlayerAgent sourceAgent,
		SimPlayerAgent targetAgent, SimEffectVariables effectVar,
		fpInt32 originalValue, ref fpInt32 adjustedValue,
		ref string dmgMagnitude, string extraParam = "")
	{
		if (triggerTime == EffectTriggerTime.OnTrigger)
		{
			// Points both target ids of the instance at the agent that raised the event before
			// triggering.
			instance.sourceTargetId = instance.selfTargetId = sourceAgent.GetObjectId();
			if (TriggerLogic(simManager, triggerType, ref adjustedValue))
			{
				// Expires through SimEffectBehaviour.OnExpire only when TriggerLogic returns true
				// and expireAfterTrigger is set; the result is Continue either way.
				if (expireAfterTrigger)
					base.OnExpire(simManager);
			}
		}

		return SimEventTriggerResults.Continue;
	}

	public virtual bool TriggerLogic(BlackSimManager simManager, string triggerType, ref fpInt32 adjustedValue)
	{
		return true;
	}
}
