/*
 * Implements a passive that counts hits, damage, turns or rounds through a rule processor and
 * swaps the owning challenger to its next or previous primary agent when a rule sequence succeeds
 * or fails. Damage and healing triggers, per-update turn counts and end-of-turn ticks all feed the
 * processor. Each returns a result code that ProcessRulesResult handles: it moves to the next
 * sequence, swaps agents or resets counters, and then provokes the outcome's effect bundles. Along
 * the way it emits sim events that drive an armor bar showing progress toward a hits or damage
 * rule. Swapping disables the passives of the outgoing agent and enables those of the incoming
 * one, so only the active agent's copy keeps counting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using common.x.tinyjson;
using GARLETOR;
using online.common.services.photon;
using UnityEngine;

[Serializable]
public class SimSwapCharacterPassive : SimPassiveBehaviour, ITunableEffect
{
    [StringDropDown(typeof(SimSwapCharacterProcessTurn))]
    public string processRules = "desc-process-rules";
    public bool skipOpponentTurn;
    /// <summary>
    /// A positive value reduces damage that reaches this agent by that percentage, blocks healing
    /// from being counted, and switches the armor bar colour away from black.
    /// </summary>
    public int absorbPercentage = 0;

    [ReorderableList]
    public List<SimAgentSwapRule> swapRules;
    public SimAgentSwapRuleOutcome swapRuleOutcome;

    private SimAgentSwapRuleProcessor _agentSwapRuleProcessor;
    private bool _isOnCurrentPrimary;
    /// <summary>
    /// The last agent turn count seen by OnUpdate, so a turn is counted once even though OnUpdate
    /// runs repeatedly.
    /// </summary>
    private int _agentTurnCount = -1;
    private int _agentTurnsRemaining;
    /// <summary>
    /// The round in which a swap last happened; OnAgentTurnEnd compares it with the current round
    /// to clear IsTransformedThisRound.
    /// </summary>
    private int _transformedOnRound = -1;

    public SimSwapCharacterPassive()
    {
        swapRules = new List<SimAgentSwapRule>(0);
        swapRuleOutcome = new SimAgentSwapRuleOutcome();
            
        // The processor is built on the same swapRules list this constructor just created.
        _agentSwapRuleProcessor = new SimAgentSwapRuleProcessor(swapRules);
    }

    public SimSwapCharacterPassive(SimSwapCharacterPassive copyFrom) : base(copyFrom)
    {
        skipOpponentTurn = copyFrom.skipOpponentTurn;
        absorbPercentage = copyFrom.absorbPercentage;
        IsTransformedThisRound = copyFrom.IsTransformedThisRound;

        swapRules = SimAgentSwapRuleEx.Clone(copyFrom.swapRules);
        swapRuleOutcome = copyFrom.swapRuleOutcome.Clone();

        // A processor that has rules is cloned so the copy keeps its progress; otherwise a fresh
        // processor is built from a second clone of the rules.
        if (copyFrom._agentSwapRuleProcessor.HasRules)
        {
            _agentSwapRuleProcessor = copyFrom._agentSwapRuleProcessor.Clone();
        }
        else
        {
            _agentSwapRuleProcessor = new SimAgentSwapRuleProcessor(SimAgentSwapRuleEx.Clone(copyFrom.swapRules));
        }

        processRules = copyFrom.processRules;
        _isOnCurrentPrimary = copyFrom._isOnCurrentPrimary;
        _agentTurnCount = copyFrom._agentTurnCount;
        _agentTurnsRemaining = copyFrom._agentTurnsRemaining;
        _transformedOnRound = copyFrom._transformedOnRound;
    }

    [Exclude]
    public bool IsTransformedThisRound { get; private set; }

    public override SimEventBehaviour Clone()
    {
        var clone = new SimSwapCharacterPassive(this);
        return clone;
    }

    public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
    {
        base.Initialize(simManager, selfId, selfTargetId);

        var selfAgent = simManager.GetAgentByID(instance.selfId);
        var selfChallenger = simManager.GetPlayerChallengerByFaction(selfAgent.faction);
        // Records whether this passive belongs to the challenger's agent currently returned by
        // GetEddieAgent; only that agent shows the armor bar at start.
        _isOnCurrentPrimary = selfId == selfChallenger.GetEddieAgent().GetObjectId();
        UpdateTurnsRemaining();

        if (!_isOnCurrentPrimary)
        {
            return;
        }

        // The armor bar is shown only when the current sequence contains a HITS or DAMAGE rule;
        // the first such rule is the one displayed.
        var rulesForCurrentSequence = _agentSwapRuleProcessor.GetRulesForCurrentSequence();
        var ruleWithHitsOrDamageCount = GetRuleWithHitsOrDamage(rulesForCurrentSequence);
        if (ruleWithHitsOrDamageCount != null)
        {
            EnableArmorDisplay(simManager, selfAgent, ruleWithHitsOrDamageCount, true);
        }
    }

    public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
    {
        if (!IsEnabled)
        {
            return SimEventTriggerResults.Continue;
        }

        // A zero original or adjusted value is ignored, so empty hits add nothing to the counters.
        if (originalValue == 0 || adjustedValue == 0)
        {
            return SimEventTriggerResults.Continue;
        }

        if (triggerType == ActionTriggerType.AfterDamageCalculated ||
            triggerType == ActionTriggerType.HealingSelf)
        {
            // Counting happens only when processRules is set to "ProcessOnDamage"; any other
            // setting leaves damage and healing unchanged.
            if (processRules == "ProcessOnDamage" && _agentSwapRuleProcessor.HasRules)
            {
                int processTimes = 0;
                // extraParam carries the animation trigger id passed to UpdateArmor; if it does
                // not parse, the id is 0.
                int.TryParse(extraParam, out processTimes);
                SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);
                int damagePoints = 0;
                if (SimBaseStatUtils.IsNegativeDamageType(effectVar.damageAffinityType))
                {
                    // The processor counts the damage, may reduce adjustedValue through ref, and
                    // returns the points it took.
                    damagePoints = _agentSwapRuleProcessor.ProcessOnDamage(agent, ref adjustedValue);
                    if (adjustedValue.ToInt() != 0)
                    {
                        // With absorbPercentage 25 and 400 damage left, absorb is -(400 * 25 /
                        // 100) = -100, so 300 goes through.
                        fpInt32 absorb = absorbPercentage > 0 ? -((adjustedValue * absorbPercentage)/100) : 0; 
                        adjustedValue += absorb; // add absorb damage if specified
                    }
                    var armorTakesDamage = damagePoints != 0 ? "1" : "0";
                    // When no damage is left, dmgMagnitude becomes "1" if the armor took damage
                    // and "0" if it did not; otherwise it is left as it was.
                    dmgMagnitude = adjustedValue.ToInt() == 0 ? armorTakesDamage : dmgMagnitude;
                }
                else if (absorbPercentage <= 0)
                {
                    // Healing is fed to the processor only when absorbPercentage is zero or less;
                    // otherwise it is not counted.
                    _agentSwapRuleProcessor.ProcessOnHealing(agent, ref adjustedValue);
                }
                
                UpdateArmor(simManager, agent, processTimes);
            }
        }

        return SimEventTriggerResults.Continue;
    }

    public override SimEventState OnUpdate(BlackSimManager simManager)
    {
        int agentTurnCount = simManager.GetAgentTurnCount();
        // The stored turn count is updated only when rules exist, so a passive without rules does
        // nothing here and keeps its stored count.
        if (IsEnabled && _agentTurnCount != agentTurnCount)
        {
            if (_agentSwapRuleProcessor.HasRules)
            {
                _agentTurnCount = agentTurnCount;
                SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);
                int processRulesResult = _agentSwapRuleProcessor.ProcessOnTurnComplete(agent);
                UpdateTurnsRemaining();
                ProcessRulesResult(simManager, agent, processRulesResult);
            }
        }

        return base.OnUpdate(simManager);
    }

    public override void OnAgentTurnEnd(BlackSimManager simManager)
    {
        if (IsEnabled)
        {
            if (_agentSwapRuleProcessor.HasRules)
            {
                SimPlayerAgent agent = simManager.GetAgentByID(instance.selfId);
                // Tick advances the processor at each turn end, separately from the turn count
                // handled in OnUpdate; both results go through ProcessRulesResult.
                int processRulesResult = _agentSwapRuleProcessor.Tick(agent);
                UpdateTurnsRemaining();
                ProcessRulesResult(simManager, agent, processRulesResult);
            }
        }

        // The transformed flag stays set for the rest of the round in which a swap happened and is
        // cleared at the first turn end of a later round.
        if (_transformedOnRound != simManager.GetRoundCount())
        {
            IsTransformedThisRound = false;
        }

        base.OnAgentTurnEnd(simManager);
    }

    public override void OnRefresh(BlackSimManager bSimManager, bool useVFX = true, bool forceRemoveIcon = false)
    {
        if (!IsEnabled)
        {
            return;
        }
        
        UpdateTurnsRemaining();

        SimPlayerAgent sourceAgent = GetSourceAgent(bSimManager);
        SimPlayerAgent affectedAgent = GetAffectedAgent(bSimManager);
        int parentBehaviourId = parameters.parentBehaviourId;
        // The iData layout is parent behaviour id, instance id, remaining turns and VFX flag;
        // forceRemoveIcon sends 0 turns so the icon can be removed.
        int remainingTurns = forceRemoveIcon ? 0 : _agentTurnsRemaining;
        BlackSimEvent simEvent = new BlackSimEvent(BlackSimEvent.Type.EffectRefresh, sourceAgent, affectedAgent, id) {
            iData = new int[] { parentBehaviourId, instanceId, remainingTurns, useVFX ? 1 : 0}
        };
        bSimManager.AddSimEvent(simEvent);
    }
    
    public override void OnExpire(BlackSimManager simManager)
    {
        // Expiry hides the armor bar for the current sequence's HITS or DAMAGE rule before the
        // base expiry runs.
        var rulesForCurrentSequence = _agentSwapRuleProcessor.GetRulesForCurrentSequence();
        var ruleWithHitsOrDamageCount = GetRuleWithHitsOrDamage(rulesForCurrentSequence);
        if (ruleWithHitsOrDamageCount != null)
        {
            SimPlayerAgent selfAgent = simManager.GetAgentByID(instance.selfId);
            EnableArmorDisplay(simManager, selfAgent, ruleWithHitsOrDamageCount, false);
        }
        base.OnExpire(simManager);
    }

    public override int GetDuration()
    {
        // The duration shown is the turns left on the current sequence's TURN rule, not a fixed
        // effect duration.
        return _agentTurnsRemaining;
    }

    public void SetEnabled(BlackSimManager simManager, SimPlayerAgent selfAgent, bool enabled)
    {
        // Disabling only clears the flag; enabling also resets all rule counters, refreshes the
        // icon and shows the armor bar again from zero.
        IsEnabled = enabled;
        if (!IsEnabled)
        {
            return;
        }

        _agentSwapRuleProcessor.ResetAllRuleCounters();
        UpdateTurnsRemaining();
        OnRefresh(simManager);
        
        var rulesForCurrentSequence = _agentSwapRuleProcessor.GetRulesForCurrentSequence();
        var ruleWithHitsOrDamageCount = GetRuleWithHitsOrDamage(rulesForCurrentSequence);
        if (ruleWithHitsOrDamageCount != null)
        {
            EnableArmorDisplay(simManager, selfAgent, ruleWithHitsOrDamageCount, true);
        }
    }
    
    private void EnableArmorDisplay(BlackSimManager simManager, SimPlayerAgent selfAgent, SimAgentSwapRule ruleWithHitOrDamageCount, bool enable)
    {
        if (ruleWithHitOrDamageCount == null)
        {
            return;
        }

        var enableArmorEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorActiveEvent, selfAgent, selfAgent);
        int maxMod = 0;
        fpInt32 percent = 0;
        
        if (enable)
        {
            // For DAMAGE, the bar's maximum is a share of max HP: TargetValue 30 on 1000 max HP
            // gives 1000 * 0.3 = 300; for any other rule it is TargetValue itself, such as a hit
            // count.
            percent = (fpInt32) ruleWithHitOrDamageCount.TargetValue / 100;
            if (ruleWithHitOrDamageCount.Rule == SwapTriggerClause.DAMAGE)
            {
                maxMod = (selfAgent.maxHP * percent).ToInt();
            }
            else
            {
                maxMod = ruleWithHitOrDamageCount.TargetValue;
            }
        }
        
        // When enable is false, maxMod and percent stay 0, so the same event type with zero values
        // is used to hide the bar.
        enableArmorEvent.iData = new int[] {SimArmorType.ToInt(GetArmorBarTypeBySwapRule(ruleWithHitOrDamageCount.Rule)), maxMod, percent.ToInt()};
        simManager.AddSimEvent(enableArmorEvent);
    }

    private void UpdateArmor(BlackSimManager simManager, SimPlayerAgent selfAgent, int animationTriggerId = -1)
    {
        var rulesForCurrentSequence = _agentSwapRuleProcessor.GetRulesForCurrentSequence();
        var ruleWithHitsOrDamageCount = GetRuleWithHitsOrDamage(rulesForCurrentSequence);
        if (ruleWithHitsOrDamageCount == null)
        {
            return;
        }

        int armorModifierValue = 0;
        if (ruleWithHitsOrDamageCount.Counter > 0)
        {
            // The modifier is the fraction of the target reached times max HP: Counter 50 of
            // TargetValue 200 on 1000 max HP gives 250, and remaining percentage (1000 - 250) /
            // 1000 * 100 = 75.
            armorModifierValue = ((ruleWithHitsOrDamageCount.Counter / ruleWithHitsOrDamageCount.TargetValue) * selfAgent.maxHP).ToInt();
        }

        int armorRemainingPercentage = ((fpInt32) (selfAgent.maxHP - armorModifierValue) / selfAgent.maxHP * 100).ToInt();
        // A counter past its target would give a negative percentage, so it is clamped to 0, which
        // also hides the bar below.
        armorRemainingPercentage = armorRemainingPercentage < 0 ? 0 : armorRemainingPercentage;
        
        BlackSimEvent updateBlackBarEvent = new BlackSimEvent(BlackSimEvent.Type.ArmorUpdateEvent, selfAgent, selfAgent, id);
        updateBlackBarEvent.stringData = new string[] { string.Empty, ActionTriggerType.ArmorBarModifierUpdate};
        updateBlackBarEvent.iData = new int[] { SimArmorType.ToInt(GetArmorBarTypeBySwapRule(ruleWithHitsOrDamageCount.Rule)), 0, armorModifierValue, armorRemainingPercentage, parameters.parentBehaviourId, instanceId, animationTriggerId, 0, 0};
        simManager.AddSimEvent(updateBlackBarEvent);
        
        if (armorRemainingPercentage == 0)
        {
            EnableArmorDisplay(simManager, selfAgent, ruleWithHitsOrDamageCount, false);
        }
    }

    private string GetArmorBarTypeBySwapRule(string rule)
    {
        string armorType = SimArmorType.StringDefault;
        // With no absorb the bar is always black; otherwise HITS and ROUNDS rules use orange and
        // DAMAGE or any other rule uses the default type.
        if (absorbPercentage <= 0)
        {
            return SimArmorType.StringBlack;
        }

        switch (rule)
        {
            case SwapTriggerClause.HITS:
            case SwapTriggerClause.ROUNDS:
                armorType = SimArmorType.StringOrange;
                break;
                
            case SwapTriggerClause.DAMAGE: break;
        }

        return armorType;
    }

    private SimAgentSwapRule GetRuleOfType(IList<SimAgentSwapRule> rules, string type)
    {
        return rules.FirstOrDefault(x => x.Rule == type);
    }
    
    private SimAgentSwapRule GetRuleWithHitsOrDamage(IList<SimAgentSwapRule> rules)
    {
        return rules.FirstOrDefault(x => x.Rule == SwapTriggerClause.HITS || x.Rule == SwapTriggerClause.DAMAGE);
    }
    
    private bool HasRuleWithHitsOrDamage(IList<SimAgentSwapRule> rules)
    {
        return rules.Any(x => x.Rule == SwapTriggerClause.HITS || x.Rule == SwapTriggerClause.DAMAGE);
    }

    private void ProcessRulesResult(BlackSimManager simManager, SimPlayerAgent selfAgent, int result)
    {
        // Result 0 means no change, 2 means move to the next rule sequence, 3 means the rules
        // succeeded, and any other nonzero value is handled as failure.
        if (result == 0)
        {
            return;
        }

        if (result == 2)
        {
            // After advancing, the new sequence's HITS or DAMAGE rule gets its armor bar; no swap
            // happens and no outcome effects are provoked.
            _agentSwapRuleProcessor.NextSequence();

            var rulesForCurrentSequence = _agentSwapRuleProcessor.GetRulesForCurrentSequence();
            var ruleWithHitsOrDamageCount = GetRuleWithHitsOrDamage(rulesForCurrentSequence);
            if (ruleWithHitsOrDamageCount != null)
            {
                EnableArmorDisplay(simManager, selfAgent, ruleWithHitsOrDamageCount, true);
            }
            return;
        }

        SimPlayerChallenger challenger = simManager.GetPlayerChallengerByAgentId(selfAgent.GetObjectId());

        bool success = result == 3;
        
        var swapFaction = success ? swapRuleOutcome.onSuccessSwapTo : swapRuleOutcome.onFailureSwapTo;
        var usageEffectsToApply = success ? swapRuleOutcome.onSwapRulesSuccess : swapRuleOutcome.onSwapRulesFail;

        // The agent is read before swapping because SwapToNextPrimary and SwapToPreviousPrimary
        // change what GetEddieAgent returns.
        SimPlayerAgent currentAgent = challenger.GetEddieAgent();

        bool agentsToBeSwapped = false;
        if (swapFaction == AgentSwapDirection.NEXT)
        {
            agentsToBeSwapped = true;
            challenger.SwapToNextPrimary(false);
        }
        else if (swapFaction == AgentSwapDirection.PREV)
        {
            agentsToBeSwapped = true;
            challenger.SwapToPreviousPrimary(false);
        }

        if (agentsToBeSwapped)
        {
            SimPlayerAgent newAgent = challenger.GetEddieAgent();
            // The outgoing agent's passives are disabled before the incoming agent's are enabled,
            // so the new agent's swap passives restart with reset counters. Health carries over
            // from the agent this passive belongs to.
            SetAgentPassivesEnabled(simManager, currentAgent, false);
            SetAgentPassivesEnabled(simManager, newAgent, true);
            CopyHealthToSwappedAgent(selfAgent, newAgent);
            Transform(simManager, newAgent, currentAgent);
            // flush
            simManager.SendBufferedEvents();
        }
        else if (!success)
        {
            // on failure
            _agentSwapRuleProcessor.ResetCurrentRuleCounters();
            // A failure without a swap direction restarts the current rules and redraws the armor
            // bar from their reset counters.
            UpdateArmor(simManager, selfAgent); 
        }

        // Outcome effects are provoked after any swap or reset, for success and failure alike.
        SimBaseStatUtils.ProvokeAllEffects(simManager, usageEffectsToApply, this, 0);
    }
    
    private void SetAgentPassivesEnabled(BlackSimManager simManager, SimPlayerAgent agent, bool enabled)
    {
        List<SimPassiveBehaviour> passives = agent.GetActiveEffectsByType<SimPassiveBehaviour>();
        for (int i = 0; i < passives.Count; i++)
        {
            SimPassiveBehaviour passive = passives[i];
            // Swap passives are toggled through SetEnabled so their counters, icon and armor bar
            // are reset too; other passives only get their flag set.
            if (passive is SimSwapCharacterPassive passiveAsSwap)
            {
                passiveAsSwap.SetEnabled(simManager, agent, enabled);
            }
            else
            {
                passive.IsEnabled = enabled;
            }
        }
    }
    
    private void UpdateTurnsRemaining()
    {
        var rulesForCurrentSequence = _agentSwapRuleProcessor.GetRulesForCurrentSequence();
        var rulesForTurn = GetRuleOfType(rulesForCurrentSequence, SwapTriggerClause.TURN);
        // Without a TURN rule in the current sequence, the previous remaining-turn value is kept.
        // With one, TargetValue 3 and Counter 1 give 2 turns left.
        if (rulesForTurn != null)
        {
            _agentTurnsRemaining = (rulesForTurn.TargetValue - rulesForTurn.Counter).ToInt();
        }
    }

    void ITunableEffect.ApplyTuningData(ISimEffectTuningProvider provider)
    {
        foreach (var swapRule in swapRules)
        {
            // Tuning values are looked up by each rule's clause name; entries that are missing,
            // empty or not integers leave that rule's TargetValue unchanged.
            string r = provider.Get(swapRule.Rule);
            if (string.IsNullOrEmpty(r))
            {
                continue;
            }

            int value;
            if (!int.TryParse(r, out value))
            {
                continue;
            }

            swapRule.TargetValue = value;
        }
        // The processor is rebuilt from the tuned list after the loop so that it uses the new
        // target values.
        _agentSwapRuleProcessor = new SimAgentSwapRuleProcessor(swapRules);
    }
    
    private void CopyHealthToSwappedAgent(SimPlayerAgent copyFrom, SimPlayerAgent copyTo)
    {
        copyTo.healthPoints = copyFrom.healthPoints;
    }
    
    private void Transform(BlackSimManager simManager, SimPlayerAgent toAgent, SimPlayerAgent fromAgent)
    {
        // The incoming agent is marked as channeling, and the round is recorded for the
        // IsTransformedThisRound reset in OnAgentTurnEnd.
        toAgent.isChanneling = true;
        IsTransformedThisRound = true;
        _transformedOnRound = simManager.GetRoundCount();
        
        // Remove buffs and debuffs
        fromAgent.RemoveEffectsByCategory(simManager, SimEffectCategory.BUFF, false, false, false, false);
        // The outgoing agent loses its buffs and the incoming agent loses its debuffs.
        toAgent.RemoveEffectsByCategory(simManager, SimEffectCategory.DEBUFF, false, false, false, false);

        BlackSimEvent switchAnimationEvent = new BlackSimEvent(BlackSimEvent.Type.AnimationControllerChange, fromAgent, toAgent);
        // The animation controller change event is queued before the swap event.
        switchAnimationEvent.iData = new int[] { 1 };
        simManager.AddSimEvent(switchAnimationEvent);
        
        BlackSimEvent swapCharacters = new BlackSimEvent(BlackSimEvent.Type.SwapAgent, fromAgent, toAgent);
        simManager.AddSimEvent(swapCharacters);

        if (skipOpponentTurn)
        {
            // The challenger is looked up by the incoming agent's faction with true as the second
            // argument, and that challenger loses a turn.
            SimPlayerChallenger enemyChallenger = simManager.GetPlayerChallengerByFaction(toAgent.faction, true);
            enemyChallenger.LoseTurn();
        }
    }
}
