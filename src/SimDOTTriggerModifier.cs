/*
 * Scans the owning agent's active effects for damage-over-time effects whose damageType is listed
 * in triggerOnDamageType. It fires the result effects once per match and can flag matches
 * consumed, queue their ids and remove them after the scan. With isFlareStatus set, the result
 * effects fire even when nothing matches. A wrapper class stores the trigger and hands it out
 * through Get and SetTunableObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using common.x.tinyjson;

[System.Serializable]
public class SimDOTTriggerModifier : SimEffectTriggerByBehaviour
{
    public bool isFlareStatus;
    public bool removeTriggerEffect;
	[StringDropDown(typeof(SimEventDamageTypes))]
	public List<string> triggerOnDamageType;

	[Exclude]
	private List<int> removeEffectIds = new List<int>();

	public SimDOTTriggerModifier()
	{
	}

    /// <summary>
    /// The damage-type list is assigned by reference, so the copy and its source share one list
    /// instance.
    /// </summary>
    public SimDOTTriggerModifier(SimDOTTriggerModifier copyFrom)
        : base(copyFrom)
	{
        this.isFlareStatus = copyFrom.isFlareStatus;
        this.removeTriggerEffect = copyFrom.removeTriggerEffect;
        this.triggerOnDamageType = copyFrom.triggerOnDamageType;
    }

	public override SimEventBehaviour Clone()
	{
		SimDOTTriggerModifier simDOTTriggerModifier = new SimDOTTriggerModifier(this);
		return simDOTTriggerModifier;
	}

	public override bool TriggerLogic(BlackSimManager simManager)
	{
		SimPlayerAgent agentByID = simManager.GetAgentByID(this.instance.selfId);
		bool isTriggered = false;
		// The callback returns false for every effect, and matches are reported through the
		// captured isTriggered flag and the queued ids instead.
		agentByID.HasActiveEffectWithParams((SimEffectBehaviour effect) =>
		{
			if (effect.isDOT && this.triggerOnDamageType.Contains(effect.damageType))
			{
				SimApplyStatusDebuffBehaviour simApplyStatusDebuffBehaviour = effect as SimApplyStatusDebuffBehaviour;
                // With both flags set, a status debuff of type EventDmgPctSelfKilled is passed
                // over and is neither consumed nor counted as a trigger.
                if (this.removeTriggerEffect && this.isFlareStatus && simApplyStatusDebuffBehaviour != null && simApplyStatusDebuffBehaviour.debuffStatus == "EventDmgPctSelfKilled")
                {
                    return false;
                }
                if (this.removeTriggerEffect)
				{
					effect.isConsumed = true;
                    this.removeEffectIds.Add(effect.id);
				}

                if (this.isFlareStatus)
                {
                    // Flare mode sets statusDuration to -1 on every result effect before each
                    // provoke.
                    for (int i = 0; i < this.resultEffects.Count; i++)
                    {
                        this.resultEffects[i].statusDuration = -1;
                    }
                }

                SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);
                isTriggered = true;
            }
            return false;
		});

        // Flare mode returns true on every call. With no match it still provokes once, but it
        // shows no kicker and removes nothing.
        if (this.isFlareStatus && !isTriggered)
        {
            SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);
            return true;
        }

        if (isTriggered)
		{
            // Queued effects are removed only after the scan has finished and only when at least
            // one DOT matched.
            for (int i = 0; i < this.removeEffectIds.Count; i++)
            {
                agentByID.RemoveEffect(simManager, this.removeEffectIds[i]);
            }


            this.ShowKicker(simManager);
			return true;
		}
		return false;
	}
} /* SimDOTTriggerModifier */


[Serializable]
public class EB_Template_TriggerBy_DOT : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimDOTTriggerModifier simDOTTrigModifier;

	public EB_Template_TriggerBy_DOT()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
		return this.simDOTTrigModifier;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		this.simDOTTrigModifier = (SimDOTTriggerModifier)data;
	}
} /* EB_Template_TriggerBy_DOT */
