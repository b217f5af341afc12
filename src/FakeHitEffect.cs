/*
 * Defines an effect behaviour that reports a hit on its agent without changing health, plus an
 * asset wrapper that exposes it as a tunable object. On invoke it looks up the self and source
 * agents. Only if the self agent is visible does it queue a health-changed event whose before and
 * after values are both the current health, then run the base invoke. Its update completes at
 * once, so the behaviour lasts a single step.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using online.common.services.photon;
using UnityEngine;

[Serializable]
public class SimFakeHitEffectModifier : SimEffectBehaviour
{
    public int attackRepeatCount = 1;
    [ReorderableList]
    public List<SimEffectBundle> effectBundles;

    public int criticalChance;

    public SimFakeHitEffectModifier() { }

    #region ========== Clone ==========

    public SimFakeHitEffectModifier(SimFakeHitEffectModifier copyFrom) : base(copyFrom)
    {
        attackRepeatCount = copyFrom.attackRepeatCount;
        effectBundles = copyFrom.effectBundles.Clone();
        criticalChance = copyFrom.criticalChance;
    }

    public override SimEventBehaviour Clone()
    {
        var clone = new SimFakeHitEffectModifier(this);
        return clone;
    }

    #endregion

    public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
    {
        damageType = parameters.damageAffinityType;
        base.Initialize(simManager, selfId, selfTargetId);
    }

    public override void OnInvoke(BlackSimManager simManager)
    {
        var selfAgent = simManager.GetAgentByID(instance.selfId);
        var sourceAgent = simManager.GetAgentByID(instance.sourceId);

        // An invisible agent gets no event and also skips base.OnInvoke.
        if (selfAgent.isVisible)
        {
            // Snapshot of the effects active at the moment of the fake hit, carried along with the
            // event.
            var healthChangedEffects = selfAgent.GetActiveEffectIds().ToArray();
            // An amount of 0 with equal old and new HP, for example 120 and 120, reports a hit
            // that moves nothing; the fake event type key sets it apart from a real health change.
            var fakeHitEvent = selfAgent.CreateHealthChangedEvent(sourceAgent, selfAgent, damageType, 
                CommonLanguageKeys.kFw_fake_unknown_hp_change_event_type, 0, selfAgent.CurrentHealthPoints,
                selfAgent.CurrentHealthPoints, false, id, parameters.parentBehaviourId,
                parameters.rootBehaviourId, instance.sourceAnimationTriggerId, simManager.ActiveState.matchReferee.teamTurnCounter, healthChangedEffects);

            simManager.AddSimEvent(fakeHitEvent);
            base.OnInvoke(simManager);
        }
    }

    public override SimEventState OnUpdate(BlackSimManager simManager)
    {
        return SimEventState.Complete;
    }
}

[System.Serializable]
public class EB_Template_FakeHitEvent : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimFakeHitEffectModifier simFakeHitBehaviour;



    public override SimTunableObject GetTunableObject()
    {
        return simFakeHitBehaviour;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        simFakeHitBehaviour = (SimFakeHitEffectModifier) data;
    }
}
