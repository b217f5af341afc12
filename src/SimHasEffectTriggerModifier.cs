/*
 * Counts the owning agent's active effects that match a checked category (Positive or Negative) or
 * an id listed in findSpecificEffect. When the count reaches requiredCount, it fires the
 * sub-effects once, or once per counted effect. Matching effects are queued during the scan and
 * are consumed and removed only once the threshold is met, and the queue is cleared after every
 * call. An AntiPassive condition on a passive-spawned trigger stops the check before any scan. A
 * wrapper class stores the trigger and exposes it through Get and SetTunableObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using common.x.tinyjson;

[System.Serializable]
public class SimHasEffectTriggerModifier : SimEffectTriggerByBehaviour
{
	public int requiredCount;
	public bool removeTriggerEffect;
	public bool ignoreNonTransferables;

    [ReorderableList]
    public List<SimEffectBundle> findSpecificEffect;
    public bool checkEffect = true;
    public bool checkForPositive = true;
    public bool checkForNegative = true;
    public bool triggerForEachEffect = true;

    [Exclude]
	private List<int> removeEffectIds = new List<int>();

	public SimHasEffectTriggerModifier()
	{

	}

	public SimHasEffectTriggerModifier(SimHasEffectTriggerModifier copyFrom)
		: base(copyFrom)
	{
        this.checkEffect = copyFrom.checkEffect;
        this.checkForPositive = copyFrom.checkForPositive;
        this.checkForNegative = copyFrom.checkForNegative;
        this.requiredCount = copyFrom.requiredCount;
        // The bundle list is assigned by reference, so copies share it with their source.
        this.findSpecificEffect = copyFrom.findSpecificEffect;
        this.removeTriggerEffect = copyFrom.removeTriggerEffect;
		this.triggerForEachEffect = copyFrom.triggerForEachEffect;
        this.ignoreNonTransferables = copyFrom.ignoreNonTransferables;
    }

	public override SimEventBehaviour Clone()
	{
		SimHasEffectTriggerModifier simHasEffectTriggerModifier = new SimHasEffectTriggerModifier(this);
		return simHasEffectTriggerModifier;
	}

    /// <summary>
    /// True only when the trigger is a passive spawn and the agent carries an AntiPassive condition
    /// debuff, in which case TriggerLogic returns false before scanning anything.
    /// </summary>
    private bool DisabledByAntiPassive(SimPlayerAgent agent)
    {
        return IsPassiveSpawn() && agent.HasConditionDebuff("AntiPassive", true);
    }

    public override bool TriggerLogic(BlackSimManager bSimManager)
	{
        var self = bSimManager.GetAgentByID(instance.selfId);
        var numTriggersFound = 0;
        var consumedEffects = new List<SimEffectBehaviour>();

        //Antipasssive firewall should disable this trigger
        if (DisabledByAntiPassive(self))
        {
            return false;
        }

        // Each effect can add to the count more than once: once for matching a checked category,
        // and once for each bundle whose statusEffectId equals its id, so duplicate bundles count
        // again.
        self.HasActiveEffectWithParams(effect =>
        {
            if (this.checkEffect)
            {
                bool shouldIgnoreEffect = false;
                if ((this.checkForPositive && effect.effectCategory == "Positive") || (this.checkForNegative && effect.effectCategory == "Negative"))
                {
                    // With ignoreNonTransferables set, seal abilities and status debuffs of type
                    // SealPoolDamageBuff or SealGaugeGain are left out of the category count.
                    if(this.ignoreNonTransferables)
                    {
                        SimSealAbilityBehaviour sealAbility = effect as SimSealAbilityBehaviour;
                        SimApplyStatusDebuffBehaviour sealStatus = effect as SimApplyStatusDebuffBehaviour;

                        if (sealAbility != null || 
                            (sealStatus != null && (sealStatus.debuffStatus == EventDamageStatusTypes.SealPoolDamageBuff || sealStatus.debuffStatus == "SealGaugeGain")))
                        {
                            shouldIgnoreEffect = true;
                        }
                    } 

                    if(!shouldIgnoreEffect)
                    {
                        numTriggersFound++;
                        if (this.removeTriggerEffect)
                        {
                            // Only category matches go into consumedEffects, so bundle matches are
                            // removed later but never flagged consumed.
                            consumedEffects.Add(effect);
                            this.removeEffectIds.Add(effect.id);
                        }
                    }
                }
            }

            if (this.findSpecificEffect != null)
            {
                foreach (SimEffectBundle bundle in this.findSpecificEffect)
                {
                    if (effect.id == bundle.statusEffectId)
                    {
                        numTriggersFound++;
                        if (this.removeTriggerEffect)
                        {
                            this.removeEffectIds.Add(effect.id);
                        }
                    }
                }
            }

            return (false);
        });

        // With checkEffect off, the trigger is always met, whatever bundle matches were found.
        // Example: requiredCount 2 and three negative effects give 3 >= 2, so the trigger is met
        // and, with triggerForEachEffect, fires three rounds.
        bool triggerMet = !this.checkEffect || numTriggersFound >= this.requiredCount;
        // Nothing is consumed or removed unless the threshold is met.
        if (removeTriggerEffect && triggerMet)
        {
            consumedEffects.ForEach(effect => effect.isConsumed = true);
            for (int i=0; i<this.removeEffectIds.Count; i++)
            {
                self.RemoveEffect(bSimManager, this.removeEffectIds[i]);
            }
        }
        // The id queue is cleared on every call, met or not, so ids never carry over into the next
        // scan.
        this.removeEffectIds.Clear();

        if (triggerMet)
        {
            // If requiredCount is 0 and nothing was found, per-effect mode passes 0, so no round
            // fires, but the kicker still shows and true is returned.
            this.TriggerSubEffects(bSimManager, this.triggerForEachEffect ? numTriggersFound : 1); 
            this.ShowKicker(bSimManager);
            return true;
        }
		return false;
	}
    /// <summary>
    /// Each round shows the kicker, recomputes the effect total from parameters and provokes the
    /// result effects with that value.
    /// </summary>
    public void TriggerSubEffects(BlackSimManager simManager, int triggerTimes)
    {
        for (int i = 0; i < triggerTimes; i++)
        {
            this.ShowKicker(simManager);
            var value = SimBaseStatUtils.CalculateEffectTotal(simManager, this.parameters, this.instance);
            SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, value);
        }
    }
} /* SimHasEffectTriggerModifier */

[Serializable]
public class EB_Template_TriggerBy_Effect : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimHasEffectTriggerModifier simHasEffectTrigModifier;

	public EB_Template_TriggerBy_Effect()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
        return this.simHasEffectTrigModifier;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
        this.simHasEffectTrigModifier = (SimHasEffectTriggerModifier)data;
	}
} /* EB_Template_TriggerBy_Effect */
