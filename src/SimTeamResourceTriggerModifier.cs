/*
 * Compares the energy points of the owning agent's challenger with energyFlatAmount and its
 * special percent with specialPercentAmount, each by its own operator. It fires the result effects
 * when either enabled check passes. A wrapper class stores the trigger and exposes it through Get
 * and SetTunableObject.
 */
using System;
using UnityEngine;
using Lornetro;

[System.Serializable]
public class SimTeamResourceTriggerModifier : SimEffectTriggerByBehaviour
{
	public bool checkEnergy = true;
	public int energyFlatAmount = -1;
	public bool checkSpecial = true;
	public int specialPercentAmount = -1;
	public SimRuleFunction energyCheckOperator;
	public SimRuleFunction specialCheckOperator;

	public SimTeamResourceTriggerModifier()
	{
	}
    
    public SimTeamResourceTriggerModifier(SimTeamResourceTriggerModifier copyFrom)
        : base(copyFrom)
    {
        // The defaults are set first and then replaced by the source's values.
        this.checkEnergy = true;
        this.energyFlatAmount = -1;
        this.checkSpecial = true;
        this.specialPercentAmount = -1;

        this.checkEnergy = copyFrom.checkEnergy;
        this.energyCheckOperator = copyFrom.energyCheckOperator;
        this.energyFlatAmount = copyFrom.energyFlatAmount;

        this.checkSpecial = copyFrom.checkSpecial;
        this.specialCheckOperator = copyFrom.specialCheckOperator;
        this.specialPercentAmount = copyFrom.specialPercentAmount;
    }

	public override SimEventBehaviour Clone()
	{
		SimTeamResourceTriggerModifier simTeamResourceTriggerModifier = new SimTeamResourceTriggerModifier(this);
		return simTeamResourceTriggerModifier;
	}

	public override bool TriggerLogic(BlackSimManager simManager)
	{
		bool triggered = false;

        // Both checks read the challenger found for the owning agent's id, not the agent's own
        // values.
        SimPlayerChallenger challenger = simManager.GetPlayerChallengerByAgentId(this.instance.selfId);

        //Check Energy
        if (checkEnergy)
        {
            // The checks are combined with a short-circuiting OR, so once energy passes, the
            // special comparison is not evaluated.
            triggered = triggered || SimBaseStatUtils.SimRuleFunctionIntEvaluator(energyCheckOperator, challenger.energyPoints, this.energyFlatAmount);
        }

        //Check Special
        if (checkSpecial)
        {
            // A disabled check adds nothing, so with both checks off the trigger never fires.
            triggered = triggered || SimBaseStatUtils.SimRuleFunctionIntEvaluator(specialCheckOperator, challenger.specialPercent, this.specialPercentAmount);
        }

        if (triggered)
        {
            ShowKicker(simManager);
            SimBaseStatUtils.ProvokeAllEffects(simManager, this.resultEffects, this, 0);
            return true;
        }
		return false;
	}
} /* SimTeamResourceTriggerModifier */


[System.Serializable]
public class EB_Template_TriggerBy_ChallengerResource : EventBehaviourScriptableObject
{
    [SerializeField]
    public SimTeamResourceTriggerModifier simChallengerResourceTrigModifier;

	public EB_Template_TriggerBy_ChallengerResource()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
        return this.simChallengerResourceTrigModifier;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		// The direct cast throws InvalidCastException for data of another type.
		this.simChallengerResourceTrigModifier = (SimTeamResourceTriggerModifier)data;
	}
} /* EB_Template_TriggerBy_ChallengerResource */
