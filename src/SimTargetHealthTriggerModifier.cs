/*
 * Checks the health percent of each agent returned for targetingMethod against
 * triggerHealthPercent and fires the result effects when enough targets pass. The plain
 * TriggerLogic judges current health. The overload for pre-damage, pre-heal and switch-player
 * events adds the pending adjustedValue and can rewrite it to pin a target's health at
 * resultHealthPercent. Both overloads hand their count of passing targets to ActiveTriggerEffects,
 * which may also remove this trigger and its parent behaviour from the owner's team. A wrapper
 * class stores the trigger and exposes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

[System.Serializable]
public class SimTargetHealthTriggerModifier : SimEffectTriggerByBehaviour
{
	public int triggerHealthPercent;
	/// <summary>
	/// A negative value, such as the default -1, leaves the pending change untouched, while zero or
	/// more pins health to that percent of max.
	/// </summary>
	public int resultHealthPercent = -1;
	public SimRuleFunction requirementOperator;
	public bool requireDeathStatus;
    public bool feigningDeath;
    [StringDropDown(typeof(SimSystemAgentTargeting.EffectTargetingMethods))]
	public string targetingMethod;
	/// <summary>
	/// Used only when requireAllToTrigger is set; otherwise one passing target is enough.
	/// </summary>
	public int targetRequirementCount = 1;
	public bool requireAllToTrigger;
	public bool removeParentAfterTrigger;

    private const int DelayedAnimationTriggerId = 666;

	public SimTargetHealthTriggerModifier()
	{
	}

    public SimTargetHealthTriggerModifier(SimTargetHealthTriggerModifier copyFrom)
		: base(copyFrom)
	{
        this.resultHealthPercent = -1; 
        this.targetRequirementCount = 1;
        

        this.requirementOperator = copyFrom.requirementOperator;
        this.triggerHealthPercent = copyFrom.triggerHealthPercent;
        this.resultHealthPercent = copyFrom.resultHealthPercent;
        this.requireDeathStatus = copyFrom.requireDeathStatus;
        this.targetingMethod = copyFrom.targetingMethod;
        this.targetRequirementCount = copyFrom.targetRequirementCount;
        this.requireAllToTrigger = copyFrom.requireAllToTrigger;
        this.removeParentAfterTrigger = copyFrom.removeParentAfterTrigger;
        this.feigningDeath = copyFrom.feigningDeath;
    }

	public override SimEventBehaviour Clone()
	{
		SimTargetHealthTriggerModifier simTargetHealthTriggerModifier = new SimTargetHealthTriggerModifier(this);
		return simTargetHealthTriggerModifier;
	}

	public override bool TriggerLogic(BlackSimManager simManager)
	{
		int triggeredCount = 0;
		List<int> targetListByName = SimBaseStatUtils.GetTargetListByName(simManager, this.instance, this.targetingMethod);
		foreach (int aid in targetListByName)
		{
			SimPlayerAgent agentByID = simManager.GetAgentByID(aid);
			bool healthTriggerSatisfied = false;
            // No pending change is known here, so targets are judged on current health alone.
            GARLETOR.fpInt32 healthAdjustment = 0;
            if (this.IsHealthTriggerSatisfied(agentByID, healthAdjustment))
			{
				healthTriggerSatisfied = true;
			}
			triggeredCount += (healthTriggerSatisfied ? 1 : 0);
		}
		return this.ActiveTriggerEffects(simManager, triggeredCount);
	}

	public override bool TriggerLogic(BlackSimManager simManager, string triggerType, ref GARLETOR.fpInt32 adjustedValue)
	{
		// Any other trigger type returns false before any target is checked.
		if (triggerType != "CmdOnPreTakeDamage" && triggerType != "CmdOnPreHeal" && triggerType != "TriggerOnSwitchPlayer")
		{
			return false;
		}
		int triggeredCount = 0;
		List<int> targetListByName = SimBaseStatUtils.GetTargetListByName(simManager, this.instance, this.targetingMethod);
		foreach(int aid in targetListByName)
		{
			SimPlayerAgent agentByID = simManager.GetAgentByID(aid);
			bool healthTriggerSatisfied = this.IsHealthTriggerSatisfied(agentByID, adjustedValue);
			triggeredCount += (healthTriggerSatisfied ? 1 : 0);

            if (healthTriggerSatisfied)
            {
                // Feigning death is set only when the flag is on, the target is not permanently
                // dead and it has no StaticShock condition debuff. The flag is also written false
                // on every passing target where those conditions fail.
                agentByID.isFeigningDeath = this.feigningDeath && !agentByID.isPermDead && !agentByID.HasConditionDebuff("StaticShock", false);

                if (agentByID.isFeigningDeath)
                {
                    agentByID.animationTriggerId = DelayedAnimationTriggerId;
                }

                if (this.resultHealthPercent >= 0)
                {
                    agentByID.healthLockedByTrigger = true;
                    // Example: maxHP 1000 and resultHealthPercent 10 give 100, and with 350
                    // current health adjustedValue becomes -250, so the pending change lands
                    // health on 100. When several targets pass, each overwrites adjustedValue and
                    // the last one decides.
                    GARLETOR.fpInt32 health = (GARLETOR.fpInt32)agentByID.maxHP * this.resultHealthPercent / 100;
                    // A result between 0 and 1 is raised to 1, so a positive percent of a small
                    // max never rounds to zero; for example, maxHP 5 at 10 percent gives 0.5,
                    // which becomes 1.
                    health = health > 0 && health < 1 ? 1 : health;
                    adjustedValue = health - agentByID.CurrentHealthPoints;
                }
            }
        }
		return this.ActiveTriggerEffects(simManager, triggeredCount);
    }

    void RemoveAssociateEffects(BlackSimManager simManager)
    {
        // Runs only with removeParentAfterTrigger set and a positive parent id. It removes both
        // the parent behaviour id and this trigger's id from every agent of the owner's
        // challenger.
        if (removeParentAfterTrigger && parameters.parentBehaviourId > 0)
        {
            var challenger = simManager.GetPlayerChallengerByAgentId(instance.selfId);
            foreach (var agent in challenger.playerAgents)
            {
                agent.RemoveEffect(simManager, parameters.parentBehaviourId);
                agent.RemoveEffect(simManager, this.id);
            }
        }
    }

    private bool ActiveTriggerEffects(BlackSimManager simManager, int triggeredCount)
	{
		// All-mode compares the count with targetRequirementCount, not with the number of targets
		// found.
		bool triggerMet = this.requireAllToTrigger ? (triggeredCount >= this.targetRequirementCount) : (triggeredCount > 0);
		if (triggerMet)
		{
			this.ShowKicker(simManager);
			SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);

            //Consume the effect if needed
            RemoveAssociateEffects(simManager);

            return true;
		}

        // On a miss, a Boss self-target holding SimSwapCharacterPassive still has the associated
        // effects removed, but no result effects fire and false is returned.
        SimPlayerAgent player = simManager.GetAgentByID(this.instance.selfTargetId);

        if (player != null && player.agentType == SimAgentTypes.Boss)
        {
            if (player.HasEffect<SimSwapCharacterPassive>(false))
            {
                RemoveAssociateEffects(simManager);
            }
        }

		return false;
	}

	private bool IsHealthTriggerSatisfied(SimPlayerAgent simAgent, GARLETOR.fpInt32 healthAdustment)
	{
		// Example: 300 current health, -100 pending and 1000 max give (300 - 100) * 100 / 1000 =
		// 20 percent.
		GARLETOR.fpInt32 healthPercent = (simAgent.CurrentHealthPoints + healthAdustment) * 100 / simAgent.maxHP;
		GARLETOR.fpInt32 triggerPercent = this.triggerHealthPercent;
		bool ruleSatisfied = SimBaseStatUtils.SimRuleFunctionIntEvaluator(this.requirementOperator, healthPercent, triggerPercent);
		// The order matters: a dead target passes outright when death status is required, before
		// the AntiBuff check can reject thresholds of zero or below.
		if (this.requireDeathStatus && simAgent.isDead)
		{
			return true;
		}
		if (triggerPercent <= 0 && simAgent.HasCondition("AntiBuff", false))
		{
			return false;
		}
		return ruleSatisfied;
	}
} /* SimTargetHealthTriggerModifier */


[System.Serializable]
public class  EB_Template_TriggerBy_TargetHealth : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimTargetHealthTriggerModifier simTargetHealthTrigModifier;

	public EB_Template_TriggerBy_TargetHealth()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
        return this.simTargetHealthTrigModifier;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
        this.simTargetHealthTrigModifier = (SimTargetHealthTriggerModifier)data;
	}
} /* EB_Template_TriggerBy_TargetHealth */
