/*
 * Reads stats of the owning agent and compares each one against its bundle's threshold with the
 * bundle's operator. It fires the result effects when all comparisons pass or when any one passes,
 * depending on requireAllTrigger. A wrapper class stores the trigger and exposes it through Get
 * and SetTunableObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

[System.Serializable]
public partial class SimPlayerStatsTriggerModifier : SimEffectTriggerByBehaviour
{
	public bool requireAllTrigger;
    public List<StatTriggerBundle> statTriggers;

	public SimPlayerStatsTriggerModifier()
	{
	}

    public SimPlayerStatsTriggerModifier(SimPlayerStatsTriggerModifier copyFrom)
        : base(copyFrom)
	{
        this.requireAllTrigger = copyFrom.requireAllTrigger;
        // The bundle list is assigned by reference, so copies share it.
        this.statTriggers = copyFrom.statTriggers;
    }

	public override SimEventBehaviour Clone()
	{
		SimPlayerStatsTriggerModifier simPlayerStatsTriggerModifier = new SimPlayerStatsTriggerModifier(this);
		return simPlayerStatsTriggerModifier;
	}

	public override bool TriggerLogic(BlackSimManager simManager)
	{
		SimPlayerAgent agentByID = simManager.GetAgentByID(this.instance.selfId);
		// The fold starts at true in all-mode and at false in any-mode, so an empty statTriggers
		// list triggers only in all-mode. The list must not be null, or the foreach throws.
		bool triggered = this.requireAllTrigger;
		foreach (StatTriggerBundle statTrig in this.statTriggers)
		{
            bool stat = false;
            int statamount = SimBaseStatUtils.GetAgentStatByType(agentByID, statTrig.agentStatTrigger, false);
            // Operators other than the five handled here leave stat false.
            switch (statTrig.statTriggerOperator)
			{
			    case SimRuleFunction.Equal:
                    stat = statamount == statTrig.statTriggerAmount;
				    break;
			    case SimRuleFunction.LessThan:
                    stat = statamount < statTrig.statTriggerAmount;
				    break;
			    case SimRuleFunction.LessThanEqual:
                    stat = statamount <= statTrig.statTriggerAmount;
				    break;
			    case SimRuleFunction.GreaterThan:
                    stat = statamount > statTrig.statTriggerAmount;
				    break;
			    case SimRuleFunction.GreaterThanEqual:
                    stat = statamount >= statTrig.statTriggerAmount;
				    break;
			}
			// Example: a stat of 40 under LessThan 50 passes and a stat of 3 under
			// GreaterThanEqual 5 fails, giving false in all-mode and true in any-mode.
			triggered = (this.requireAllTrigger ? (triggered && stat) : (triggered || stat));
		}
		if (triggered)
		{
			this.ShowKicker(simManager);
			SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);
			return true;
		}
		return false;
	}

    [Serializable]
	public partial class StatTriggerBundle
	{
        [StringDropDown(typeof(SimPlayerAgentStatTypes))]
		public string agentStatTrigger;
		/// <summary>
		/// Right-hand side of the comparison, so each test reads as stat, operator, amount.
		/// </summary>
		public int statTriggerAmount;
	}
} /* SimPlayerStatsTriggerModifier */


[Serializable]
public class EB_Template_TriggerBy_PlayerStats : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimPlayerStatsTriggerModifier simPlayerStatsTrigModifier;

	public EB_Template_TriggerBy_PlayerStats()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
        return this.simPlayerStatsTrigModifier;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
        this.simPlayerStatsTrigModifier = (SimPlayerStatsTriggerModifier)data;
	}
} /* EB_Template_TriggerBy_PlayerStats */
