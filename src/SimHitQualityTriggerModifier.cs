/*
 * Fires the result effects, with a kicker, when the hit quality in the trigger's parameters equals
 * any entry of interactionMatchConditions. Both TriggerLogic overloads run the same check. A
 * wrapper class stores the trigger and exposes it through Get and SetTunableObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

[System.Serializable]
public class SimHitQualityTriggerModifier : SimEffectTriggerByBehaviour
{
	public List<InteractionResultType> interactionMatchConditions = new List<InteractionResultType>();

	public SimHitQualityTriggerModifier()
	{
	}

    public SimHitQualityTriggerModifier(SimHitQualityTriggerModifier copyFrom)
		: base(copyFrom)
	{
        // The condition list is assigned by reference and shared with the source.
        this.interactionMatchConditions = copyFrom.interactionMatchConditions;
    }

    public override SimEventBehaviour Clone()
	{
		SimHitQualityTriggerModifier simHitQualityTriggerModifier = new SimHitQualityTriggerModifier(this);
		return simHitQualityTriggerModifier;
	}

    public override bool TriggerLogic(BlackSimManager simManager)
    {
        bool hitQualityMatched = false;
        // The loop does not stop at the first match, and an empty list never triggers.
        foreach (InteractionResultType interactionResultType in this.interactionMatchConditions)
        {
            if (interactionResultType == this.parameters.hitQualityResult)
            {
                hitQualityMatched = true;
            }
        }
        if (hitQualityMatched)
        {
            this.ShowKicker(simManager);
            SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignores triggerType and never writes adjustedValue, so every trigger type gets the plain
    /// hit-quality check.
    /// </summary>
    public override bool TriggerLogic(BlackSimManager simManager, string triggerType, ref GARLETOR.fpInt32 adjustedValue)
    {
        return TriggerLogic(simManager);
    }
} /* SimHitQualityTriggerModifier */



[System.Serializable]
public class EB_Template_TriggerBy_HitQuality : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimHitQualityTriggerModifier simHitQualityTrigModifier;

	public EB_Template_TriggerBy_HitQuality()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
		return this.simHitQualityTrigModifier;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		// The direct cast throws InvalidCastException for data of another type.
		this.simHitQualityTrigModifier = (SimHitQualityTriggerModifier)data;
	}
} /* EB_Template_TriggerBy_HitQuality */
