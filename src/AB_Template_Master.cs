/*
 * Resolves an attack-style interaction when it expires. After the base expiry it resets both
 * agents' reset counters, grants special, decides on a forced miss, gathers triggered talisman
 * augments and applies its effect bundles, applying them again when a ReflectTeeth roll passes.
 * Applying either emits a zero-change MISS health event or, per bundle and target, rolls the
 * trigger chance, adds the effect and fires triggered augments for basic damage effects.
 * _triggeredAugmentChances links the steps, so SetupAugmentTalismans must run before
 * ResolveEffects; two helpers query bundle targeting.
 */
using UnityEngine;
using System.Collections.Generic;
using Lornetro;

[System.Serializable]
public class SimAttackEffectBehaviour : SimInteractionBehaviour
{
    /// <summary>
    /// Effect id carried by the synthetic MISS health event built in ResolveEffects.
    /// </summary>
    private static int BASIC_ATTACK_EFFECT_ID = 20000039;
    /// <summary>
    /// Maps each talisman augment triggered for this attack to the value later passed to its
    /// ProvokeEffects call; filled in SetupAugmentTalismans and read in ApplyEffectToTargets.
    /// </summary>
    private Dictionary<SimTalismanAugmentStatus, int> _triggeredAugmentChances = new Dictionary<SimTalismanAugmentStatus, int>();

    public SimAttackEffectBehaviour()
        : base()
    {
    }

    // Copy Constructor
    public SimAttackEffectBehaviour(SimAttackEffectBehaviour copyFrom)
        : base(copyFrom)
    {
        // Each augment key is cloned before insertion, so the copy holds its own augment objects
        // rather than the source's keys; the integer values are copied as they are.
        foreach (KeyValuePair<SimTalismanAugmentStatus, int> pair in copyFrom._triggeredAugmentChances)
        {
            SimTalismanAugmentStatus key = (SimTalismanAugmentStatus)pair.Key.Clone();
            _triggeredAugmentChances[key] = pair.Value;
        }
    }

    public override SimEventBehaviour Clone()
    {
        SimAttackEffectBehaviour newClone = new SimAttackEffectBehaviour(this);
        return newClone;
    }

    public override void OnExpire(BlackSimManager simManager)
    {
        // Base expiry runs before any of the attack logic below.
        base.OnExpire(simManager);

        SimPlayerAgent sourceAgent = simManager.GetAgentByID(instance.selfId);
        SimPlayerAgent targetAgent = simManager.GetAgentByID(instance.selfTargetId);

        // If either agent cannot be found, nothing below runs: no counter reset, no special gain,
        // no augments and no effects.
        if (sourceAgent == null || targetAgent == null )
        {
            return;
        }

        sourceAgent.resetCounter = 0;
        targetAgent.resetCounter = 0;

        SimBaseStatUtils.GiveSpecialByAction(simManager, instance.selfId);
        // Bonus special is granted only when the gain type is exactly "ActionResult": GOOD adds
        // goodGainPercent, PERFECT adds perfectGainPercent, and any other result gets only the
        // GiveSpecialByAction amount.
        if (interactionGainType == "ActionResult")
        {
            if (lastResultType == InteractionResultType.GOOD)
            {
                SimBaseStatUtils.GivePercentSpecial(simManager, instance.selfId, goodGainPercent);
            }

            if (lastResultType == InteractionResultType.PERFECT)
            {
                SimBaseStatUtils.GivePercentSpecial(simManager, instance.selfId, perfectGainPercent);
            }
        }

        // The miss decision is made once and reused by both ResolveEffects calls, so a reflected
        // repeat also misses when the first one did.
        bool isMiss = CheckBlindStatus(simManager, sourceAgent, targetAgent);

        SetupAugmentTalismans(simManager, sourceAgent, targetAgent);

        ResolveEffects(simManager, sourceAgent, isMiss);

        // A ReflectChance of zero or less skips the roll entirely; on a passing roll the bundles
        // resolve a second time, with a fresh skip list, before the condition effect is removed.
        if (sourceAgent.HasCondition("ReflectTeeth"))
        {
            int refChance = sourceAgent.GetConditionValue("ReflectChance");
            if (refChance > 0 && SimBaseStatUtils.ChanceTriggered(simManager, refChance, sourceAgent))
            {
                ResolveEffects(simManager, sourceAgent, isMiss);

                sourceAgent.RemoveConditionEffect(simManager, "ActivateReflectTeeth");
            }
        }
    }

    /// <summary>
    /// Returns true only when all four hold: the source carries the EnemyMissAttack debuff, the
    /// period is Present, the category is Attack and the result is not PERFECT, so a PERFECT hit
    /// never counts as a miss.
    /// </summary>
    private bool CheckBlindStatus(BlackSimManager simManager, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent)
    {
        if (sourceAgent.HasConditionDebuff("EnemyMissAttack") && eventTimePeriod == SimTimePeriods.Present && actionCategory == ActionCategory.Attack && lastResultType != InteractionResultType.PERFECT)
        {
            return true;
        }

        return false;
    }

    protected void SetupAugmentTalismans(BlackSimManager simManager, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent)
    {
        // Since && binds tighter than ||, this reads (Attack and Present) or canTriggerAugment;
        // with canTriggerAugment set, augments are gathered even for a non-attack or non-Present
        // interaction.
        if (actionCategory == ActionCategory.Attack && eventTimePeriod == SimTimePeriods.Present || canTriggerAugment)
        {
            SimBaseStatUtils.GetTriggeredTalismanAugments(simManager, sourceAgent, _triggeredAugmentChances);
        }
    }

    protected void ResolveEffects(BlackSimManager simManager, SimPlayerAgent selfAgent, bool isMiss = false)
    {
        // The MISS event runs from the self agent to itself with a change of 0 and equal before
        // and after health, and no bundle, augment or animation step runs; when not a miss and
        // effectBundles is null, nothing is emitted at all.
        if(isMiss)
        {
            // Attack was a guaranteed MISS, so we should create a dummy health event and resolve only this, not the actual effects
            BlackSimEvent healthEvent = selfAgent.CreateHealthChangedEvent(
                selfAgent,
                selfAgent,
                SimEventDamageTypes.Physical,
                InteractionResultType.MISS.ToString(),
                0,
                selfAgent.healthPoints,
                selfAgent.healthPoints,
                false,
                BASIC_ATTACK_EFFECT_ID,
                id,
                id,
                instance.sourceAnimationTriggerId,
                simManager.ActiveState.matchReferee.teamTurnCounter);
            simManager.AddSimEvent(healthEvent);
        }
        else if (effectBundles != null)
        {
            // The skip list lives only for this call and is shared by every bundle in it, so an
            // augment recorded against a target in one bundle stays skipped for that target in
            // later bundles.
            Dictionary<SimTalismanAugmentStatus, List<int>> triggeredAugmentSkipList =
                new Dictionary<SimTalismanAugmentStatus, List<int>>(_triggeredAugmentChances.Count);

            // Add this attack's effect bundle to the instance managed by battle sim
            foreach (SimEffectBundle efcBundle in effectBundles)
            {
                SimEffectBehaviour effect = simManager.CreateEffectBehaviour(efcBundle.statusEffectId);
                SimDamageEffectModifier dmgEffect = effect as SimDamageEffectModifier;
                // True only when the affinity is a negative damage type and the created effect is
                // a SimDamageEffectModifier; only such bundles go on to trigger augments.
                bool isBasicDmgEfc = SimBaseStatUtils.IsNegativeDamageType(efcBundle.effectAffinity) && dmgEffect != null ? true : false;

                var tList = SimBaseStatUtils.GetTargetListByName(simManager, instance, efcBundle.statusTarget);

                // Abort effect if following targets have been selected but the target list is empty
                if (efcBundle.statusTarget == "AllFaction" || efcBundle.statusTarget == "OppFaction" )
                {
                    // Other target names with an empty list fall through and simply apply to
                    // nobody.
                    if (tList.Count == 0)
                    {
                        effect.ShowKicker(simManager, effect.noTargetKickerText, true, selfAgent);
                        continue;
                    }
                }

                foreach (int targetAgentId in tList)
                {
                    // -99 is passed as kAllCharacters, the marker that a skip list entry covers
                    // every target.
                    this.ApplyEffectToTargets(simManager, selfAgent, efcBundle, targetAgentId, isBasicDmgEfc, triggeredAugmentSkipList, -99);
                }

                // The trigger id advances once per bundle that reached this point; aborted bundles
                // skip it, so three applied bundles raise it by 3.
                if (numberOfHitEvents > 1)
                {
                    selfAgent.animationTriggerId += 1;
                }
            }
        }
    }

    private void ApplyEffectToTargets(BlackSimManager simManager, SimPlayerAgent selfAgent, SimEffectBundle efcBundle, int targetAgentId, bool isBasicDamageEffect, Dictionary<SimTalismanAugmentStatus, List<int>> skipTalismanAugments, int kAllCharacters)
    {
        // Use override value for self or enemy target skills -> they are usually 100%
        int overrideTriggerChance = efcBundle.triggerChance > 0 && efcBundle.triggerChance < 100
                                        ? efcBundle.triggerChance + selfAgent.accuracyModifier
                                        : efcBundle.triggerChance;

        if (SimBaseStatUtils.ChanceTriggered(simManager, overrideTriggerChance, selfAgent))
        {
            var targetAgent = simManager.GetAgentByID(targetAgentId);
            // A target id that no longer resolves is skipped after the roll.
            if (targetAgent != null )
            {
                SimEffectVariables efcVariables = new SimEffectVariables();
                // Root and parent both point at this behaviour, and effectTriggerChance records
                // the bundle's chance before any accuracy adjustment.
                efcVariables.rootBehaviourId = id;
                efcVariables.parentBehaviourId = id; 
                efcVariables.parentActionCategory = actionCategory;
                efcVariables.hitQualityResult = lastResultType;
                efcVariables.effectTriggerChance = efcBundle.triggerChance;
                efcVariables.effectValue = efcBundle.effectAmount;
                efcVariables.effectDuration = efcBundle.statusDuration;
                efcVariables.effectValueType = efcBundle.amountType;
                efcVariables.damageAffinityType = efcBundle.effectAffinity;
                efcVariables.secondaryModifiers = efcBundle.secondaryModifiers;
                efcVariables.parentTimePeriod = eventTimePeriod;
                efcVariables.IsFromReflect = efcBundle.IsFromReflect;
                efcVariables.IsFromRevenge = efcBundle.IsFromRevenge;
                efcVariables.Target = efcBundle.statusTarget;
                efcVariables.ExpiryTypeOverride = efcBundle.ExpiryTypeOverride;
                efcVariables.statusRuleTypeOverride = efcBundle.statusRuleTypeOverride;
                efcVariables.interactionValueGood = goodGainPercent;
                efcVariables.interactionValuePerfect = perfectGainPercent;
                efcVariables.interactionModifierType = interactionGainType;
                efcVariables.SourceId = instance.selfId;
                efcVariables.DontReflect = efcBundle.DontReflect;
                efcVariables.TriggerTimeOverride = efcBundle.TriggerTimeOverride;

                // Create effect
                targetAgent.AddEffect(simManager, efcBundle.statusEffectId, instance.selfId, targetAgentId, efcVariables, instance.sourceTargetId);

                if (isBasicDamageEffect)
                {
                    SimPlayerAgent sourceAgent = simManager.GetAgentByID(instance.selfId);
                    foreach (KeyValuePair<SimTalismanAugmentStatus, int> pair in _triggeredAugmentChances)
                    {
                        SimTalismanAugmentStatus augment = pair.Key;
                        // With IgnoreAugments set, every augment is skipped for this target.
                        if (IgnoreAugments)
                        {
                            continue;
                        }
                        // An augment is skipped when its list holds the all-targets marker or this
                        // target's id.
                        if (skipTalismanAugments.ContainsKey(augment))
                        {
                            if (skipTalismanAugments[augment].Contains(kAllCharacters) ||
                                skipTalismanAugments[augment].Contains(targetAgentId))
                            {
                                continue;
                            }
                        }
                        if (sourceAgent.CanUseAugment(augment.id, targetAgentId))
                        {
                            // Use it
                            sourceAgent.UseAugment(augment.id, targetAgentId);

                            // Provoke it
                            bool didProvokeOnAll = augment.ProvokeEffects(simManager, sourceAgent, targetAgent, pair.Value, lastResultType);

                            // Example: an augment that provokes on target 5 only leaves [5], so a
                            // later bundle skips it for 5 but may fire it on 7; one that provokes
                            // on all resets the list to [-99], which skips every later target in
                            // this call.
                            if (skipTalismanAugments.ContainsKey(augment))
                            {
                                if (didProvokeOnAll)
                                {
                                    skipTalismanAugments[augment].Clear();
                                    skipTalismanAugments[augment].Add(kAllCharacters);
                                }
                                else
                                {
                                    skipTalismanAugments[augment].Add(targetAgentId);
                                }
                            }
                            else
                            {
                                if (didProvokeOnAll)
                                {
                                    skipTalismanAugments.Add(augment, new List<int>(1) { kAllCharacters });
                                }
                                else
                                {
                                    skipTalismanAugments.Add(augment, new List<int>(1) { targetAgentId });
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans each bundle aimed at "Opponent" or "Ally" and collects visible, living agents of the
    /// challenger fetched with the false flag, leaving out the source for "Ally". Exactly one
    /// candidate is written to currentAllyTargetId and the scan goes on, more than one returns true
    /// at once, and zero changes nothing; false means no bundle offered a choice.
    /// </summary>
    public bool HasSecondarySelection(BlackSimManager bSimManager, SimPlayerAgent sourceAgent)
    {
        for (int i = 0; i < effectBundles.Count; i++)
        {
            if (effectBundles[i].statusTarget == "Opponent" || effectBundles[i].statusTarget == "Ally")
            {
                List<int> currentTargetList = new List<int>();
                SimPlayerChallenger tempPlayerChallenger = bSimManager.GetPlayerChallengerByFaction( sourceAgent.faction, false );

                foreach( SimPlayerAgent targetAgent in tempPlayerChallenger.playerAgents )
                {
                    if ( targetAgent.isVisible && targetAgent.isAlive )
                    {
                        if ( effectBundles[i].statusTarget == "Ally" && targetAgent.GetObjectId() == sourceAgent.GetObjectId() )
                        {
                            continue;
                        }

                        currentTargetList.Add(targetAgent.GetObjectId());
                    }
                }

                if (currentTargetList.Count == 1)
                {
                    sourceAgent.targetManager.currentAllyTargetId = currentTargetList[0];
                }
                else if (currentTargetList.Count > 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Tools
    public bool HasTargetingMethodTag(string targetMethodTag)
    {
        // Returns true at the first bundle whose target carries the tag, and false when none does
        // or the list is empty.
        for (int i = 0; i < effectBundles.Count; i++)
        {
            if (SimSystemAgentTargeting.HasMethodTag(effectBundles[i].statusTarget, targetMethodTag))
            {
                return true;
            }
        }
        return false;
    }
}

[System.Serializable]
public class AB_Template_Master : InteractionEventScriptableObject
{
    [SerializeField]
    public SimAttackEffectBehaviour simAbilityBehaviour;

    public override SimTunableObject GetTunableObject()
    {
        return simAbilityBehaviour;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        // The direct cast throws InvalidCastException for any other tunable type.
        simAbilityBehaviour = (SimAttackEffectBehaviour)data;
    }
}
