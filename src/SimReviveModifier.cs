/*
 * Revives a downed agent and provokes its effect bundles, after guard checks that can stop it
 * early. A marked-for-escape debuff disables the behaviour, and a no-revive battle condition ends
 * it with nothing changed. Permanent death or a no-one-can-revive debuff strips all of the agent's
 * effects instead. A revive sets health, queues an AgentRevived event, shows the kicker and
 * provokes the bundles; every early return also skips base.OnInvoke.
 */
using Lornetro;
using online.common.services.photon;
using System;
using System.Collections.Generic;

/// <summary>
/// Revives the agent and provokes the effect bundles. Use "applyToRevivedOnly" to provoke the effect bundles only when the agent is actually revived.
/// </summary>
[Serializable]
public class SimReviveModifier : SimEffectBehaviour
{
    public bool applyToRevivedOnly;
    [ReorderableList]
    public List<SimEffectBundle> effectBundles;


    public SimReviveModifier() { }

    #region ========== Clone ==========

    public SimReviveModifier(SimReviveModifier copyFrom) : base(copyFrom)
    {
        effectBundles = copyFrom.effectBundles.Clone();
        applyToRevivedOnly = copyFrom.applyToRevivedOnly;
    }

    public override SimEventBehaviour Clone()
    {
        var clone = new SimReviveModifier(this);
        return clone;
    }

    #endregion

    public override void OnInvoke(BlackSimManager simManager)
    {
        var selfAgent = simManager.GetAgentByID(instance.selfId);
        if (selfAgent.HasConditionDebuff(CommonLanguageKeys.kFw_marked_for_escape_debuff, true))
        {
            // The behaviour is disabled here rather than just skipped, unlike the checks below,
            // which return with IsEnabled untouched.
            IsEnabled = false;
            return;
        }

        if (selfAgent.HasCondition(CommonLanguageKeys.kFw_no_revive_battle_condition, false))
        {
            return;
        }


        //If TARGET is INCAP but has the "NoOne can revive" Condition, then REMOVE EVENTS, continue to TargetResolve, and proceed to end of Attack Seq
        if (selfAgent.isPermDead || selfAgent.HasConditionDebuff(CommonLanguageKeys.kFw_no_one_can_revive_condition, false))
        {
            selfAgent.RemoveAllEffects(simManager);
            return;
        }

        // Holds isAlive: false means the agent is down, and the revive branch below runs.
        var wasDeadAtStartOfBehaviour = selfAgent.isAlive;
        if (selfAgent.HasUsedReviveThisTurn)
        {
            var tSourceOwner = simManager.GetAgentByID(instance.sourceId);

            if (!wasDeadAtStartOfBehaviour)
            {
                // A downed agent that already revived this turn is revived again only by a
                // different, existing source; a missing or self source clears its effects instead.
                if (tSourceOwner == null || instance.selfId == instance.sourceId)
                {
                    selfAgent.RemoveAllEffects(simManager);
                    return;
                }
                // Revive Continue Implicit
            }
            // Revive Continue Implicit
        }
        // Revive Continue Implicit



        //Handle Revive
        if (!wasDeadAtStartOfBehaviour)
        {
            int hpAdd;
            if (parameters.effectValueType == CommonLanguageKeys.kFw_percentage_effect_type)
            {
                // Multiplies before dividing, so 30% of 250 gives 75; integer division truncates,
                // so 10% of 5 gives 0.
                hpAdd = selfAgent.maxHP * parameters.effectValue / 100;
            }
            else
            {
                hpAdd = SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
            }

            // The floor of 1 keeps an agent from coming back at 0 HP, as the 0 in that example
            // would.
            hpAdd = Math.Max(1, hpAdd);
            selfAgent.Revive(simManager, hpAdd, true);

            //Send This Into SimBattleEvents
            var sAgent = simManager.GetAgentByID(instance.sourceId);
            var eventPegging = new BlackSimEvent(BlackSimEvent.Type.AgentRevived, sAgent, selfAgent, id);
            // Payload: the source's animation trigger id, the passive or normal trigger type, and
            // a trailing 0.
            eventPegging.iData = new int[] { sAgent.animationTriggerId, IsPassiveSpawn() ? (int)BlackSimEvent.TriggerType.Passive : (int)BlackSimEvent.TriggerType.Normal, 0 };
            simManager.AddSimEvent(eventPegging);

            ShowKicker(simManager);

            SimBaseStatUtils.ProvokeAllEffects(simManager, effectBundles, this, 0);
        }
        else if (!applyToRevivedOnly)
        {
            // A living agent still gets the bundles unless applyToRevivedOnly is set.
            SimBaseStatUtils.ProvokeAllEffects(simManager, effectBundles, this, 0);
        }
        base.OnInvoke(simManager);
    }
}
