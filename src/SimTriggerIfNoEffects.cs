/*
 * Counts the owning agent's active effects by category and by listed effect id, and fires the
 * result effects when that count falls below requiredCount. Instead of overriding TriggerLogic, it
 * hooks the lifecycle callbacks. Each callback calls its base first and runs the check only if
 * triggerTime names that moment: OnInvoke, TurnEnd in OnUpdate, OnExpire, or OnTrigger in
 * OnEventTrigger. No kicker is shown. A wrapper class stores the trigger and exposes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using common.x.tinyjson;

[Serializable]
public class SimTriggerIfNoEffects : SimEffectTriggerByBehaviour
{
    [ReorderableList]
    public List<SimEffectBundle> effectsToFind;
    public int requiredCount;
    public bool removeTriggerEffect;
    public bool ignoreNonTransferables;
    public bool checkEffect = true;
    public bool checkForPositive = true;
    public bool checkForNegative = true;
    public bool triggerForEachEffect = true;

    [Exclude]
    private List<int> removeEffectIds = new List<int>();

    /// <summary>
    /// The field has no initializer, so this always sets an empty list, which lets
    /// EffectTriggerCount loop over it without a null check.
    /// </summary>
    public SimTriggerIfNoEffects() { effectsToFind = effectsToFind ?? new List<SimEffectBundle>(0); }

    public SimTriggerIfNoEffects(SimTriggerIfNoEffects copyFrom)
        : base(copyFrom)
    {
        // The copy takes its list from SimEffectBundleEx.Clone instead of assigning the source's
        // reference, and a null source list leaves the field unassigned.
        if (copyFrom.effectsToFind != null)
            effectsToFind = SimEffectBundleEx.Clone(copyFrom.effectsToFind);
        
        this.checkEffect = copyFrom.checkEffect;
        this.checkForPositive = copyFrom.checkForPositive;
        this.checkForNegative = copyFrom.checkForNegative;
        this.requiredCount = copyFrom.requiredCount;
        
        this.removeTriggerEffect = copyFrom.removeTriggerEffect;
        this.triggerForEachEffect = copyFrom.triggerForEachEffect;
        this.ignoreNonTransferables = copyFrom.ignoreNonTransferables;
    }

    public override SimEventBehaviour Clone()
    {
        SimTriggerIfNoEffects triggerIfNoEffects = new SimTriggerIfNoEffects(this);
        return triggerIfNoEffects;
    }

    public override void OnInvoke(BlackSimManager simManager)
    {
        base.OnInvoke(simManager);
        if (this.triggerTime == EffectTriggerTime.OnInvoke) TriggerLogicHelper(simManager);
    }

    public override SimEventState OnUpdate(BlackSimManager simManager)
    {
        base.OnUpdate(simManager);
        if (this.triggerTime == EffectTriggerTime.TurnEnd) TriggerLogicHelper(simManager);
        // Always reports Complete, whether or not the check ran.
        return SimEventState.Complete;
    }
    
    private void TriggerLogicHelper(BlackSimManager simManager)
    {
        SimPlayerAgent player = simManager.GetAgentByID(this.instance.selfId);
        int numTriggersFound = EffectTriggerCount(player);
        // The test is the reverse of SimHasEffectTriggerModifier's: it fires when fewer than
        // requiredCount effects are found, so requiredCount 0 never fires.
        if (numTriggersFound < requiredCount)
        {
            // Per-effect mode fires at least once: requiredCount 3 with 2 found gives two rounds,
            // and with 0 found it gives one round.
            var triggerTimes = triggerForEachEffect ? Math.Max(numTriggersFound, 1) : 1;
            for (int i = 0; i < triggerTimes; i++)
            { 
                SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);
            }
        }    
    }

    public override void OnExpire(BlackSimManager simManager)
    {
        base.OnExpire(simManager);
        if (this.triggerTime == EffectTriggerTime.OnExpire) TriggerLogicHelper(simManager);
    }

    public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, GARLETOR.fpInt32 originalValue, ref GARLETOR.fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
    {
        base.OnEventTrigger(simManager, triggerType, sourceAgent, targetAgent, effectVar, originalValue, ref adjustedValue, ref dmgMagnitude, extraParam);
        if (this.triggerTime == EffectTriggerTime.OnTrigger) TriggerLogicHelper(simManager);
        // Always returns Continue, and this override does not itself change adjustedValue or
        // dmgMagnitude.
        return SimEventTriggerResults.Continue;
    }
    private int EffectTriggerCount(SimPlayerAgent agent)
    {
        var count = 0;
        // An effect can add to the count more than once: once for a checked category and once for
        // each bundle whose statusEffectId equals its id.
        foreach (SimEffectBehaviour effect in agent.GetActiveEffectsEnumerable())
        {
            if (this.checkEffect)
            {
                bool shouldIgnoreEffect = false;
                if ((this.checkForPositive && effect.effectCategory == "Positive") || (this.checkForNegative && effect.effectCategory == "Negative"))
                {
                    // With ignoreNonTransferables set, seal abilities and status debuffs of type
                    // SealPoolDamageBuff or SealGaugeGain are excluded from the category count.
                    if (this.ignoreNonTransferables)
                    {
                        SimSealAbilityBehaviour sealAbility = effect as SimSealAbilityBehaviour;
                        SimApplyStatusDebuffBehaviour sealStatus = effect as SimApplyStatusDebuffBehaviour;

                        if (sealAbility != null || 
                            (sealStatus != null && (sealStatus.debuffStatus == EventDamageStatusTypes.SealPoolDamageBuff || sealStatus.debuffStatus == "SealGaugeGain")))
                        {
                            shouldIgnoreEffect = true;
                        }
                    }

                    if (!shouldIgnoreEffect)
                    {
                        count++;
                        if (this.removeTriggerEffect)
                        {
                            // Category matches are flagged consumed during counting, before
                            // TriggerLogicHelper knows whether the count is below the threshold.
                            effect.isConsumed = true;
                            this.removeEffectIds.Add(effect.id);
                        }
                    }
                
                }
            }


            foreach (SimEffectBundle bundle in this.effectsToFind)
            {
                if (effect.id == bundle.statusEffectId)
                {
                    count++;
                    if (this.removeTriggerEffect)
                    {
                        this.removeEffectIds.Add(effect.id);
                    }
                }
            }
        }
        return count;
    }
}

[Serializable]
public class EB_Template_Trigger_IfNoEffects : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimTriggerIfNoEffects simTriggerIfNoEffects;

    public EB_Template_Trigger_IfNoEffects()
    {
    }

    public override SimTunableObject GetTunableObject()
    {
        return this.simTriggerIfNoEffects;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        // The direct cast throws InvalidCastException for data of another type.
        this.simTriggerIfNoEffects = (SimTriggerIfNoEffects)data;
    }
}
