/*
 * Implements an agent shield that reacts to incoming direct or spread damage of configured
 * affinity types. Depending on armorType it reduces, blocks or caps the damage, then provokes its
 * trigger effects from the shielded agent. Initialize fixes the absorb budget, as a flat amount or
 * a percent, and posts the first armor display event. OnEventTrigger updates absorbedSoFar and may
 * drop activationDuration to 0 through CheckExpired. On expiry the shield provokes expireEffects
 * with absorbedSoFar as the inherited amount, and expiry and cleanup post zero-fill display events
 * for the agent or for each Eddie agent of its faction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GARLETOR;
using common.x.tinyjson;
using online.common;
using Lornetro;

[Serializable]
public class SimShieldEffectModifier : SimEffectBehaviour, IEffectBundleOwner {
    /// <summary>
    /// Damage affinity types the shield responds to; OnEventTrigger lets hits of any other type
    /// pass untouched.
    /// </summary>
    [StringDropDown(typeof(SimEventDamageTypes))]
    public List<string> recieveDamageTypes;
    /// <summary>
    /// Bundles provoked on accepted hits and, for OnTurnEnd shields, at the owning challenger's
    /// turn end; Initialize marks each one as coming from reflection.
    /// </summary>
    [ReorderableList]
    public List<SimEffectBundle> triggerEffects;
    /// <summary>
    /// Bundles provoked on expiry, receiving absorbedSoFar as their inherited amount.
    /// </summary>
    [ReorderableList]
    public List<SimEffectBundle> expireEffects;

    /// <summary>
    /// Selects the absorb rule in OnEventTrigger; only "Pool of Life" and "Star Shell" post armor
    /// display events, and "Pool of Blood" also changes sort order in CompareTo.
    /// </summary>
    [StringDropDown(typeof(SimArmorType))]
    public string armorType = "";
    /// <summary>
    /// Number of consecutive reflected hits after which reflection stops; any negative value
    /// removes the limit.
    /// </summary>
    [ExcludeIfDefault] public int maxReflectionRebounds = 5;

    /// <summary>
    /// Set in Initialize from parameters.effectValue when the value type is PERCENT, otherwise left
    /// at 0.
    /// </summary>
    [Exclude] private int absorbPercentage = 0;
    /// <summary>
    /// Set in Initialize from the computed effect total when the value type is not PERCENT; for
    /// "Pool of Life" it acts as a hit count, for "Star Shell" as a damage budget.
    /// </summary>
    [Exclude] private int absorbFlatAmount = 0;
    /// <summary>
    /// Counts blocked hits for "Pool of Life" and absorbed damage for the other armor types;
    /// compared with absorbFlatAmount to decide when the shield is used up.
    /// </summary>
    [Exclude] private int absorbedSoFar = 0;
    /// <summary>
    /// Consecutive reflected hits seen so far; reset by any non-reflected hit and by OnUpdate.
    /// </summary>
    [Exclude] private int reboundCounter;

    /// <summary>
    /// Only the trigger bundles are exposed to bundle owners; expireEffects is not.
    /// </summary>
    [Exclude] IList<SimEffectBundle> IEffectBundleOwner.EffectBundles { get { return triggerEffects; } }

    public SimShieldEffectModifier() : base() {
    }

    /// <summary>
    /// Copies configuration and the runtime counters too, so a clone made mid-fight keeps its
    /// absorbed total and rebound count; the damage-type list is rebuilt as a new list.
    /// </summary>
    public SimShieldEffectModifier(SimShieldEffectModifier copyFrom) : base(copyFrom) {
        armorType = copyFrom.armorType;
        if(copyFrom.recieveDamageTypes != null) {
            recieveDamageTypes = new List<string>(copyFrom.recieveDamageTypes);
        }
        if(copyFrom.triggerEffects != null) {
            triggerEffects = copyFrom.triggerEffects.Clone();
        }
        if(copyFrom.expireEffects != null) {
            expireEffects = copyFrom.expireEffects.Clone();
        }
        maxReflectionRebounds = copyFrom.maxReflectionRebounds;
        absorbPercentage = copyFrom.absorbPercentage;
        absorbFlatAmount = copyFrom.absorbFlatAmount;
        absorbedSoFar = copyFrom.absorbedSoFar;
        reboundCounter = copyFrom.reboundCounter;
    }

    public override SimEventBehaviour Clone() {
        return new SimShieldEffectModifier(this);
    }

    /// <summary>
    /// Orders by execution group, then execution index. When those tie and this shield is "Pool of
    /// Blood" with a positive effectValue, the larger effectValue sorts first: values 30 here and
    /// 20 there give 20.CompareTo(30) = -1. Otherwise the indexes are equal at the last line, so it
    /// returns 0.
    /// </summary>
    public override int CompareTo(SimEffectBehaviour eb) {
        if(effectExecutionGroup != eb.effectExecutionGroup) {
            return effectExecutionGroup.CompareTo(eb.effectExecutionGroup);
        }
        if(effectExecutionIndex != eb.effectExecutionIndex) {
            return effectExecutionIndex.CompareTo(eb.effectExecutionIndex);
        }
        if(armorType == "Pool of Blood" && parameters != null && parameters.effectValue > 0) {
            return eb.parameters.effectValue.CompareTo(parameters.effectValue);
        }
        return effectExecutionIndex.CompareTo(eb.effectExecutionIndex);
    }

    /// <summary>
    /// Fixes the absorb budget, posts the opening armor display for shields that have one, and
    /// flags every trigger bundle as coming from reflection.
    /// </summary>
    public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId) {
        base.Initialize(simManager, selfId, selfTargetId);

        if(parameters.effectValueType != SimParameters.PERCENT) {
            absorbFlatAmount = SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
        } else {
            absorbPercentage = parameters.effectValue;
        }

        if(armorType == "Pool of Life" || armorType == "Star Shell") {
            SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);
            var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorActiveEvent, agent, agent, id);
            // Payload is armor type, total budget and remaining fill percent; with
            // absorbFlatAmount 5 and nothing absorbed the fill is (5 - 0) * 100 / 5 = 100.
            simEvent.iData = new int[] { SimArmorType.ToInt(armorType), absorbFlatAmount, ((absorbFlatAmount - absorbedSoFar) * 100) / absorbFlatAmount };
            simManager.AddSimEvent(simEvent);
        }
        for(int i = 0; i < triggerEffects.Count; i++) {
            triggerEffects[i].IsFromReflect = true;
        }
    }

    /// <summary>
    /// Handles only direct and spread damage aimed at the shielded agent, of a listed affinity
    /// type, with non-zero values, and not self-inflicted of a negative type; everything else
    /// passes through. Every path returns Continue, so later behaviours still see the event.
    /// </summary>
    public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "") {
        if(triggerType == SimBehaviourComponent.TRIGGER_AGENT_TAKE_DIRECT_DAMAGE || triggerType == SimBehaviourComponent.TRIGGER_AGENT_TAKE_SPREAD_DAMAGE) {
            if((sourceAgent.GetObjectId() == targetAgent.GetObjectId()) && SimBaseStatUtils.IsNegativeDamageType(effectVar.damageAffinityType)) {
                // If effect is self afflicted, ignore
                return SimEventTriggerResults.Continue;
            }
            if(originalValue == 0 || adjustedValue == 0) {
                return SimEventTriggerResults.Continue;
            }
            // instance.selfId is the shielded agent, so hits on anyone else are ignored.
            if(instance.selfId != targetAgent.GetObjectId()) {
                return SimEventTriggerResults.Continue;
            }
            if(!recieveDamageTypes.Contains(effectVar.damageAffinityType)) {
                return SimEventTriggerResults.Continue;
            }

            fpInt32 reductionValue = 0;
            int inheritAmount = 0;
            int triggerAnimationId = 0;

            // A non-numeric extraParam leaves the animation id at 0.
            int.TryParse(extraParam, out triggerAnimationId);

            bool allowNegativeReaction = true;

            // An armorType not listed below leaves reductionValue and inheritAmount at 0, so
            // damage is unchanged but the hit is still redirected and trigger effects still fire.
            switch(armorType) {
                case "Pool of Blood":
                    // Each damage type is reduced once per agent; after its first reduction the
                    // type sits in shieldReductionsTakenSoFar, and later hits of that type return
                    // before any trigger effects.
                    if(targetAgent.shieldReductionsTakenSoFar.Contains(effectVar.damageAffinityType)) {
                        return SimEventTriggerResults.Continue;
                    }

                    targetAgent.shieldReductionsTakenSoFar.Add(effectVar.damageAffinityType);

                    // Divide by 100 before adding negative
                    reductionValue = -((adjustedValue * absorbPercentage) / 100) + absorbFlatAmount;

                    absorbedSoFar += reductionValue.ToInt();
                    inheritAmount = reductionValue.ToInt();
                    break;
                case "Pool of Life":
                    // absorbFlatAmount counts hits here: each hit while charges remain is fully
                    // cancelled and uses one charge, so a value of 3 blocks three hits of any
                    // size.
                    if(absorbedSoFar < absorbFlatAmount) {
                        reductionValue = -adjustedValue;
                        absorbedSoFar += 1;
                        inheritAmount = reductionValue.ToInt();

                        dmgMagnitude = RHAgent.UPGRADE_DAMAGE_MAGNITUDE_BLOCK;

                        UpdateArmorDisplay(simManager, targetAgent, effectVar, adjustedValue, false, true, triggerAnimationId);
                    }
                    // Runs even when no charge was left, and drops activationDuration to 0 once
                    // absorbedSoFar reaches absorbFlatAmount.
                    CheckExpired(simManager);
                    break;
                case "Star Shell":
                    if(absorbedSoFar < absorbFlatAmount) {
                        // Absorbs the whole hit while it fits in the remaining budget, else only
                        // what is left. With budget 100, 80 absorbed and a hit of -50, the sum 80
                        // + 50 = 130 is not below 100, so 20 is absorbed and the hit becomes -30.
                        if((absorbedSoFar + (-adjustedValue).ToInt()) < absorbFlatAmount) {
                            reductionValue = -adjustedValue;
                        } else {
                            reductionValue = absorbFlatAmount - absorbedSoFar;
                        }

                        absorbedSoFar += reductionValue.ToInt();
                        inheritAmount = reductionValue.ToInt();
                        allowNegativeReaction = false;

                        dmgMagnitude = RHAgent.UPGRADE_DAMAGE_MAGNITUDE_RECAPTURE;

                        UpdateArmorDisplay(simManager, targetAgent, effectVar, adjustedValue, true, true, triggerAnimationId);
                    }
                    CheckExpired(simManager);
                    break;
                case "Effect Buffer":
                    // Damage passes through unchanged; the full hit size is tallied in
                    // absorbedSoFar, and the percent-plus-flat amount only goes to trigger
                    // effects.
                    fpInt32 totalAbsorbAmount = -((adjustedValue * absorbPercentage) / 100) + absorbFlatAmount;
                    reductionValue = 0;
                    absorbedSoFar += -adjustedValue.ToInt();
                    inheritAmount = totalAbsorbAmount.ToInt();
                    break;
            }

            // Writes the reduced value back through the ref parameter for the caller and later
            // behaviours.
            adjustedValue = adjustedValue + reductionValue;

            parameters.isRedirected = true;

            // Retargets this instance at the attacker before trigger effects are provoked.
            instance.selfTargetId = sourceAgent.GetObjectId();
            instance.sourceAnimationTriggerId = sourceAgent.animationTriggerId;

            bool fromReflection = effectVar.IsFromReflect || effectVar.IsFromRevenge;

            // Consecutive reflected hits raise the counter; any ordinary hit resets it to 0.
            reboundCounter = fromReflection ? reboundCounter + 1 : 0;

            // With maxReflectionRebounds 5, the fifth consecutive reflected hit makes
            // reboundCounter 5, so belowLimit is false and doReflect turns off.
            bool belowLimit = maxReflectionRebounds < 0 || reboundCounter < maxReflectionRebounds;

            bool doReflect = true;

            if((fromReflection && effectVar.DontReflect) || (fromReflection && !belowLimit)) {
                doReflect = false;
            }

            // Trigger effects still fire when doReflect is false; that flag only gates the
            // negative-category ones inside ProvokeTriggerEffects.
            ProvokeTriggerEffects(simManager, inheritAmount, allowNegativeReaction, doReflect);
        }
        return SimEventTriggerResults.Continue;
    }

    /// <summary>
    /// Provokes each trigger bundle from the shielded agent (instance.selfId, which the hit handler
    /// leaves unchanged) and passes inheritAmount. Each bundle's effect definition is looked up by
    /// statusEffectId to read its category. Negative-category effects are skipped unless
    /// allowNegative is set, and triggerKicker shows a kicker after each provoked bundle.
    /// </summary>
    void ProvokeTriggerEffects(BlackSimManager simManager, int inheritAmount, bool triggerKicker, bool allowNegative) {
        SimPlayerAgent sourceAgent = simManager.GetAgentByID(instance.selfId);
        // Nothing is provoked once the shielded agent can no longer be found.
        if(sourceAgent == null) {
            return;
        }

        if(triggerEffects == null || triggerEffects.Count == 0) {
            return;
        }

        foreach(SimEffectBundle effect in triggerEffects) {
            SimEffectBehaviour simEffect =
                simManager.dataManager.GetEventBehaviour<SimEffectBehaviour>(SimDataTypes.Effects,
                    effect.statusEffectId);

            bool isNegative = SimBaseStatUtils.IsNegativeDamageType(simEffect.effectCategory);
            bool didResult = !isNegative || (isNegative && allowNegative);

            if(!didResult) {
                continue;
            }
            SimBaseStatUtils.ProvokeEffect(simManager, effect, sourceAgent, this, inheritAmount);

            if(triggerKicker) {
                ShowKicker(simManager);
            }
        }
    }

    /// <summary>
    /// Applies only to shields that expire at turn end, and only during the turn of the challenger
    /// owning the source agent. Each trigger bundle then fires a provoke-effect trigger from the
    /// source agent at every agent its statusTarget names, with percentInheritAmount as both the
    /// original and adjusted value.
    /// </summary>
    public override void OnChallengerTurnEnd(BlackSimManager simManager) {
        base.OnChallengerTurnEnd(simManager);
        if(expireType == ExpirationType.OnTurnEnd) {
            SimPlayerAgent sourceAgent = GetSourceAgent(simManager);

            SimPlayerChallenger challenger = simManager.GetPlayerChallengerByAgentId(sourceAgent.GetObjectId());

            if(challenger.id == simManager.GetCurrentTurnChallenger().id) {
                foreach(SimEffectBundle ef in triggerEffects) {
                    List<int> listTarget =
                        SimBaseStatUtils.GetTargetListByName(simManager, instance, ef.statusTarget);

                    // A local copy serves as the ref argument, so the bundle's own
                    // percentInheritAmount is not overwritten by the call.
                    fpInt32 refAdjustedValue = ef.percentInheritAmount;

                    for(int i = 0; i < listTarget.Count; i++) {
                        SimPlayerAgent targetAgent = simManager.GetAgentByID(listTarget[i]);
                        string magnitudeType = RHAgent.UPGRADE_DAMAGE_MAGNITUDE_REGULAR;

                        sourceAgent.TriggerEffectEvents(simManager, SimBehaviourComponent.TRIGGER_AGENT_PROVOKE_EFFECT, targetAgent,
                            parameters, ef.percentInheritAmount, ref refAdjustedValue, ref magnitudeType, StatusEffectInstance.StatusRuleType.DEFAULT.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the armor display (amount and fill 0) before base cleanup, for the agent itself or,
    /// for an Eddie agent, for each Eddie agent of its faction's challenger.
    /// </summary>
    public override void OnCleanUp(BlackSimManager simManager) {
        SimPlayerAgent targetAgent = GetAffectedAgent(simManager);
        if(HasArmorDisplay()) {
            if(targetAgent.agentType != SimAgentTypes.Eddie) {
                var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorActiveEvent, targetAgent, targetAgent, id);
                simEvent.iData = new int[] { SimArmorType.ToInt(armorType), 0, 0 };
                simManager.AddSimEvent(simEvent);
            } else {
                SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction(targetAgent.faction, false);
                foreach(SimPlayerAgent agent in challenger.eddieAgents) {
                    var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorActiveEvent, agent, agent, id);
                    simEvent.iData = new int[] { SimArmorType.ToInt(armorType), 0, 0 };
                    simManager.AddSimEvent(simEvent);
                }
            }
        }
        base.OnCleanUp(simManager);
    }

    /// <summary>
    /// Resets the rebound chain on each update, so the limit counts consecutive reflected hits
    /// between updates.
    /// </summary>
    public override SimEventState OnUpdate(BlackSimManager simManager) {
        reboundCounter = 0;
        return base.OnUpdate(simManager);
    }

    /// <summary>
    /// Provokes expireEffects with absorbedSoFar unless the shield expires during game or wave
    /// start, or before any agent turn, while another effect on the agent calls for skipping. The
    /// armor display is cleared and base expiry runs either way.
    /// </summary>
    public override void OnExpire(BlackSimManager simManager) {
        SimPlayerAgent targetAgent = simManager.GetAgentByID(instance.selfId);

        // We should check the current update state and this behaviour's activation duration before provoking any effects to prevent
        // on expire effects getting provoked too early

        // Common situation: effect's expire duration is 2. If it gets applied not on the very first wave but some wave other than 1,
        // it gets activated twice in the first turn, which cause it expire twice in the first turn and damage will provoke to target
        // twice. That's wrong.

        UpdateStates updateState = simManager.CurrentState.matchReferee.CurrentUpdateStates;
        if((updateState == UpdateStates.StartNextWaveState ||
            updateState == UpdateStates.StartGame ||
            simManager.CurrentState.matchReferee.agentTurnCounter == 0)) {

            if(activationDuration == 1) {
                // Do not trigger effect on the second activation and after game starts (currently: activationDuration == 1).
                // Do not trigger on end wave either, that would never expire the behaviour
                // However, still remove it from eddies list.
                // assumption: Will effects be added in this step? No.
                // Hence "GetUninitializedEffects" will give us all effects added before.
                List<SimEffectBehaviour> fromEffectList = targetAgent.behaviourComponent.GetUninitializedEffects();
                for(int i = 0; i < fromEffectList.Count; i++) {
                    SimEffectBehaviour sourceBehaviour = fromEffectList[i];
                    // The scan stops at the first effect that ShouldIgnoreEffects flags, leaving
                    // ignoreExpireEffects true.
                    ignoreExpireEffects = ShouldIgnoreEffects(targetAgent, sourceBehaviour);
                    if(ignoreExpireEffects) {
                        break;
                    }
                }
            } else if(activationDuration == 0) {
                // Do not trigger on expire effects of other similar shield behaviours at the start of the game
                List<SimEffectBehaviour> fromEffectList = targetAgent.behaviourComponent.GetActiveEffects();
                for(int i = 0; i < fromEffectList.Count; i++) {
                    SimEffectBehaviour sourceBehaviour = fromEffectList[i];
                    ignoreExpireEffects = ShouldIgnoreEffects(targetAgent, sourceBehaviour);
                    if(ignoreExpireEffects) {
                        break;
                    }
                }
            }
        }

        // A hidden agent never provokes expire effects, but its display is still cleared below.
        if(targetAgent.isVisible && !ignoreExpireEffects) {
            isConsumed = true;

            if(targetAgent.agentType == SimAgentTypes.Eddie) {
                // The other Eddie agents of the faction lose their copies of this effect before
                // the expire effects fire.
                RemoveFromEddies(simManager, targetAgent);
            }

            SimBaseStatUtils.ProvokeAllEffects(simManager, expireEffects, this, absorbedSoFar);
        }

        // Remove shield UI

        if(HasArmorDisplay()) {
            if(targetAgent.agentType != SimAgentTypes.Eddie) {
                var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorActiveEvent, targetAgent, targetAgent, id);
                simEvent.iData = new int[] { SimArmorType.ToInt(armorType), 0, 0 };
                simManager.AddSimEvent(simEvent);
            } else {
                SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction(targetAgent.faction, false);
                foreach(SimPlayerAgent agent in challenger.eddieAgents) {
                    var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorActiveEvent, agent, agent, id);
                    simEvent.iData = new int[] { SimArmorType.ToInt(armorType), 0, 0 };
                    simManager.AddSimEvent(simEvent);
                }
            }
        }

        base.OnExpire(simManager);
		
    }

    /// <summary>
    /// Removes every effect carrying this behaviour's id from each Eddie agent of the faction
    /// except primaryAgent itself.
    /// </summary>
    void RemoveFromEddies(BlackSimManager simManager, SimPlayerAgent primaryAgent) {
        SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction(primaryAgent.faction, false);

        int selfId = primaryAgent.GetObjectId();
        foreach(SimPlayerAgent agent in challenger.eddieAgents) {
            if(agent.GetObjectId() != selfId) {
                agent.RemoveAllEffectsWithId(simManager, id);
            }
        }
    }

    /// <summary>
    /// Marks the shield as used up by zeroing activationDuration once absorbedSoFar reaches
    /// absorbFlatAmount.
    /// </summary>
    void CheckExpired(BlackSimManager simManager) {
        if(absorbedSoFar >= absorbFlatAmount) {
            activationDuration = 0;
        }
    }

    /// <summary>
    /// Only these two armor types post ArmorActiveEvent and ArmorUpdateEvent display events.
    /// </summary>
    bool HasArmorDisplay() {
        return armorType == "Pool of Life" || armorType == "Star Shell";
    }

    /// <summary>
    /// Posts an ArmorUpdateEvent with the damage type, armor type, negated hit value, remaining
    /// fill, parent behaviour, instance and animation ids, and the kicker and behaviour flags, to
    /// the agent or to each Eddie agent of its faction.
    /// </summary>
    void UpdateArmorDisplay(BlackSimManager simManager, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, bool triggerKicker, bool triggerBehaviour, int animationTriggerId) {
        // Remaining budget as a percent: budget 100 with 20 absorbed gives (100 - 20) * 100 / 100
        // = 80.
        int displayBarFillAmount = ((absorbFlatAmount - absorbedSoFar) * 100) / absorbFlatAmount;
        if(targetAgent.agentType != SimAgentTypes.Eddie) {
            var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorUpdateEvent, targetAgent, targetAgent, id);

            simEvent.stringData = new string[] { effectVar.damageAffinityType, RHAgent.STAT_EFFECT_FRIENDLY_ABSORB_PERCENT };
            simEvent.iData = new int[] {
                SimArmorType.ToInt(armorType),
                0, -originalValue.ToInt(), displayBarFillAmount,
                parameters.parentBehaviourId, instanceId, animationTriggerId,
                triggerKicker ? 1 : 0,
                triggerBehaviour ? 1 : 0
            };

            simManager.AddSimEvent(simEvent);
        } else {
            SimPlayerChallenger challenger = simManager.GetPlayerChallengerByFaction(targetAgent.faction, false);

            foreach(SimPlayerAgent agent in challenger.eddieAgents) {
                var simEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorUpdateEvent, agent, agent, id);

                simEvent.stringData = new string[] { effectVar.damageAffinityType, RHAgent.STAT_EFFECT_FRIENDLY_ABSORB };
                simEvent.iData = new int[] {
                    SimArmorType.ToInt(armorType),
                    0, -originalValue.ToInt(), displayBarFillAmount,
                    parameters.parentBehaviourId, instanceId, animationTriggerId,
                    triggerKicker ? 1 : 0,
                    triggerBehaviour ? 1 : 0
                };

                simManager.AddSimEvent(simEvent);
            }
        }
    }

    /// <summary>
    /// Returns true for a taunt debuff when selfAgent is not taunted, and for any shield behaviour
    /// of this type; every other effect gives false.
    /// </summary>
    bool ShouldIgnoreEffects(SimPlayerAgent selfAgent, SimEffectBehaviour effect) {
        SimApplyStatusDebuffBehaviour asSADebuff = effect as SimApplyStatusDebuffBehaviour;
        if(asSADebuff != null) {
            if(asSADebuff.debuffStatus == SimDebuffTypes.Taunt) {
                // Provoke in 2nd step if agent does not have taunt
                if(!selfAgent.HasCondition(SimConditionTypes.IsTaunted)) {
                    return true;
                }
            }
        }
        SimShieldEffectModifier asSEMShield = effect as SimShieldEffectModifier;
        if(asSEMShield != null) {
            // Don't provoke a shield on a shield but poll for existence
            return true;
        }
        return false;
    }
}
