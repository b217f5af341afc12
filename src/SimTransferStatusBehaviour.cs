/*
 * Moves copies of one category of active effects between the behaviour's source and self agents.
 * Initialize collects clones of the eligible effects from the giving agent into transferEffects;
 * the giver is the source when transferOutwards is true, else self. OnExpire then applies up to
 * transferCount of them to the other agent, rewires their instance ids, and can remove the
 * originals. Initialize therefore has to run before OnExpire, or nothing is transferred.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using blackcomb.common.random;
using common.x.tinyjson;
using online.common;
using GARLETOR;


[Serializable]
public class SimTransferStatusBehaviour : SimEffectBehaviour {
    /// <summary>
    /// Only effects whose effectCategory equals this value are collected.
    /// </summary>
    [StringDropDown(typeof(SimEffectCategory))] public string transferCategory;
    /// <summary>
    /// Added to each transferred effect's activationDuration when it is applied.
    /// </summary>
    public int extendDuration;
    /// <summary>
    /// When set, each clone's effectDuration is taken from the original's remaining
    /// activationDuration.
    /// </summary>
    public bool stealDuration;

    [Obsolete("Transfer Effect will always make copy now. Aug 2nd, 2016")]
    public bool makeEffectCopy = true;
    /// <summary>
    /// Values above 0 cap how many collected effects are applied, picked after a shuffle; 0 or any
    /// negative value applies all of them.
    /// </summary>
    public int transferCount = -1;
    public bool transferOutwards = true;
    public bool removeOriginalEffect = true;

    /// <summary>
    /// Clones gathered in Initialize and applied in OnExpire.
    /// </summary>
    private List<SimEffectBehaviour> transferEffects = new List<SimEffectBehaviour>();

    public SimTransferStatusBehaviour() {
    }

    /// <summary>
    /// Copies the settings and builds a new transferEffects list that holds the same behaviour
    /// objects as the source's list.
    /// </summary>
    public SimTransferStatusBehaviour(SimTransferStatusBehaviour copyFrom) : base(copyFrom) {
        transferCategory = copyFrom.transferCategory;
        transferCount = copyFrom.transferCount;
        extendDuration = copyFrom.extendDuration;
        transferOutwards = copyFrom.transferOutwards;
        removeOriginalEffect = copyFrom.removeOriginalEffect;
        stealDuration = copyFrom.stealDuration;

        transferEffects = new List<SimEffectBehaviour>(copyFrom.transferEffects.Count);
        for(int i = 0; i < copyFrom.transferEffects.Count; i++) {
            transferEffects.Add(copyFrom.transferEffects[i]);
        }
    }

    public override SimEventBehaviour Clone() {
        return new SimTransferStatusBehaviour(this);
    }

    public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId) {
        base.Initialize(simManager, selfId, selfTargetId);
        // When transferOutwards is true the source agent gives and self receives; otherwise the
        // reverse.
        int fromAgentId = transferOutwards ? instance.sourceId : instance.selfId;
        SimPlayerAgent fromAgent = simManager.GetAgentByID(fromAgentId);
        List<SimEffectBehaviour> fromEffectList = fromAgent.behaviourComponent.GetActiveEffects();

        TrimEffectClones(fromEffectList, transferCategory, simManager, fromAgentId);
    }

    public override void OnExpire(BlackSimManager simManager) {
        int fromAgentId = transferOutwards ? instance.sourceId : instance.selfId;
        int toAgentId = transferOutwards ? instance.selfId : instance.sourceId;
        SimPlayerAgent fromAgent = simManager.GetAgentByID(fromAgentId);
        SimPlayerAgent toAgent = simManager.GetAgentByID(toAgentId);

        // Blocked transfers still run base expiry before returning.
        if(transferCategory == SimEffectCategoryTypes.BuffEffects) {
            // Do not do any transfer update if target agent does have some negative debuff effects
            if(toAgent.HasCondition(SimConditionTypes.IsBlinded) || toAgent.HasCondition(SimConditionTypes.IsTaunted) || fromAgent.HasConditionDebuff(SimDebuffTypes.TauntResistance)) {
                base.OnExpire(simManager);
                return;
            }
        }

        if(transferCategory == SimEffectCategoryTypes.NegativeStatusEffect) {
            // Do not do any transfer update if target agent does have some negative buff effects
            if(toAgent.HasConditionDebuff(SimDebuffTypes.FlashResistance) || fromAgent.HasCondition(SimConditionTypes.HasTauntRessistance)) {
                base.OnExpire(simManager);
                return;
            }
        }

        // Example: 5 collected with transferCount 2 applies the first two after shuffling.
        int transferEffectCount = transferEffects.Count;
        if(transferCount > 0) {
            transferEffectCount = Math.Min(transferEffects.Count, transferCount);
            ShuffleSEBList(transferEffects);
        }

        for(int i = 0; i < transferEffectCount; i++) {
            SimEffectBehaviour sourceBehaviour = transferEffects[i];
            // Effects the receiver cannot take are skipped but still count toward the limit.
            if(!toAgent.CanApplyEffect(simManager, sourceBehaviour.id, false)) {
                continue;
            }

            // Connect behaviour to main active state
            simManager.ActiveState.SetupNewBehaviour(sourceBehaviour);
            sourceBehaviour.activationDuration += extendDuration;
            // The giver becomes the source and the receiver the owner, aimed at the receiver's
            // current enemy target; the old target is kept as sourceTargetId.
            sourceBehaviour.instance.sourceId = fromAgentId;
            sourceBehaviour.instance.sourceTargetId = sourceBehaviour.instance.selfTargetId;
            sourceBehaviour.instance.sourceAnimationTriggerId = fromAgent.animationTriggerId;
            sourceBehaviour.instance.selfId = toAgentId;
            sourceBehaviour.instance.selfTargetId = toAgent.targetManager.currentEnemyTargetId;

            toAgent.behaviourComponent.AddEffectByRuleType(simManager, sourceBehaviour);
            ShowKicker(simManager);
            // Removal is by effect id on the giving agent, since the applied object is a clone.
            if(removeOriginalEffect) {
                fromAgent.RemoveEffect(simManager, sourceBehaviour.id, true, sourceBehaviour.effectCategory, true);
            }
        }

        base.OnExpire(simManager);
    }

    /// <summary>
    /// Skips Invigorated buffs; taunt, flash resistance, taunt resistance and paralyze debuffs;
    /// effects with activationDuration 0; and other categories. Each remaining effect is cloned and
    /// queued.
    /// </summary>
    void TrimEffectClones(List<SimEffectBehaviour> fromEffectList, string keepCategory, BlackSimManager simManager, int fromAgentId) {
        foreach(SimEffectBehaviour eb in fromEffectList) {
            SimApplyStatusBuffBehaviour asBuff = eb as SimApplyStatusBuffBehaviour;
            if(asBuff != null && asBuff.buffStatus == SimBuffTypes.Invigorated) {
                // Do not transfer Invigorate
                continue;
            }

            SimApplyStatusDebuffBehaviour asDebuff = eb as SimApplyStatusDebuffBehaviour;
            if(asDebuff != null) {
                if(asDebuff.debuffStatus == SimDebuffTypes.Taunt ||
                   asDebuff.debuffStatus == SimDebuffTypes.FlashResistance ||
                   asDebuff.debuffStatus == SimDebuffTypes.TauntResistance ||
                   asDebuff.debuffStatus == SimDebuffTypes.Paralyze) {
                    continue;
                }
            }

            if(eb.activationDuration == 0) {
                // Do not transfer any bundled effects
                continue;
            }

            if(eb.effectCategory != keepCategory) {
                continue;
            }

            SimEffectBehaviour cloneEffect = (SimEffectBehaviour)eb.Clone();

            // Clones whose source was the giver itself are re-sourced to this behaviour's source
            // agent.
            if(cloneEffect.instance.sourceId == fromAgentId) {
                cloneEffect.instance.sourceId = GetSourceAgent(simManager).GetObjectId();
            }

            // Example: 3 turns left gives effectDuration 3, while 1 left is raised to 2.
            if(stealDuration) {
                int duration = eb.activationDuration;
                duration = duration == 1 ? 2 : duration; // Do not steal effect with duration 1
                cloneEffect.parameters.effectDuration = duration;
            }

            transferEffects.Add(cloneEffect);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle in place, using a random provider built from instanceId. For 3 items it
    /// swaps index 2 with a pick from 0 to 2, then index 1 with a pick from 0 to 1.
    /// </summary>
    void ShuffleSEBList(List<SimEffectBehaviour> originalList) {
        IRandomNumberProvider rnd = new HashExRandomProvider(instanceId, 1);
        int n = originalList.Count;
        while(n > 1) {
            n--;
            int k = rnd.Next(n + 1);
            SimEffectBehaviour value = originalList[k];
            originalList[k] = originalList[n];
            originalList[n] = value;
        }
    }
}
