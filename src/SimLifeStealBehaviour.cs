/*
 * Heals the holder after it deals damage of a configured type. The trigger must be "afterDamage",
 * and the damage affinity must match an entry in damageTriggerTypes or an entry must be "any". It
 * then takes the absolute original damage and either adds the computed effect total for flat
 * values or scales it by effectValue percent otherwise. That amount goes through CalculateHealing,
 * and the result is added to the holder's health.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using Lornetro;

[Serializable]
public class SimLifeStealStatus : SimEffectBehaviour
{
	public SimLifeStealStatus()
	{
	}

	public SimLifeStealStatus(SimLifeStealStatus copyFrom)
		: base(copyFrom)
	{
		// The array is cloned so the copy has its own array. A null array stays null, and such an
		// effect never triggers.
		if (copyFrom.damageTriggerTypes != null)
		{
			damageTriggerTypes = (string[]) copyFrom.damageTriggerTypes.Clone();
		}
	}

	[StringDropDown(typeof(SimEventDamageTypes))]
	[System.Obsolete("Use array SimEventDamageTypes instead. Obsolete as of 18.10.2016")]
	public string damageTriggerType;

	[StringDropDown(typeof(SimEventDamageTypes))]
	public string[] damageTriggerTypes;

	public override SimEventBehaviour Clone()
	{
		return new SimLifeStealStatus(this);
	}

	public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
	{
		var matchDmgTypes = false;
		if (damageTriggerTypes != null)
		{
			// Stops at the first entry that matches the damage affinity or is "any".
			for (int i = damageTriggerTypes.Length-1; i >= 0; i--)
			{
				if (damageTriggerTypes[i] == effectVar.damageAffinityType || damageTriggerTypes[i] == "any")
				{
					matchDmgTypes = true;
					break;
				}
			}
		}

		if (triggerType == "afterDamage" && matchDmgTypes)
		{
			var selfAgent = simManager.GetAgentByID(instance.selfId);

			// Math.Abs makes a negative damage value count the same as a positive one.
			var damageValue = Math.Abs(originalValue.ToInt());
			if (parameters.effectValueType == "flat")
			{
				damageValue +=	SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
			}
			else
			{
				// Integer division truncates: 45 damage at 30 percent gives 1350 / 100 = 13.
				damageValue = damageValue * parameters.effectValue / 100;
			}

			// Healing is computed from the damage's source and target ids but applied to the
			// holder.
			var healingTotal = SimBaseStatUtils.CalculateHealing(simManager, sourceAgent.GetObjectId(), targetAgent.GetObjectId(), InteractionResultType.OK, damageValue);
			selfAgent.AdjustHealthPoint(simManager, this, selfAgent, "add", healingTotal, string.Empty, false);

			ShowKicker(simManager);
		}

		return SimEventTriggerResults.Continue;
	}
}

[Serializable]
public class EB_Specific_LifeStealStatus : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimLifeStealStatus simLifeStealStatus;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simLifeStealStatus;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simLifeStealStatus = (SimLifeStealStatus) data;
	}
	
	#endregion
}
