/*
 * Acts as a stored charge that boosts a received damage or stat-mod value when a matching trigger
 * arrives. OnEventTrigger asks CheckTrigger whether the event type and its damage affinity or stat
 * name match the configured lists, adds a percentage or flat amount to adjustedValue, then zeroes
 * the duration, clears the expire condition and refreshes the icon.
 */
using System;
using Lornetro;
using GARLETOR;

[Serializable]
public class SimChargeEffectModifier : SimEffectBehaviour
{
	public bool									useDamageType;
	[StringDropDown(typeof(SimEventDamageTypes))]
	public string[] 							damageTypes;
	public bool             					useModifierType;
	[StringDropDown(typeof(SimPlayerAgentStatTypes))]
	public string[]             		     	modifierTypes;

	public							SimChargeEffectModifier() { }
	public							SimChargeEffectModifier(SimChargeEffectModifier copyFrom) : base(copyFrom)
	{
		useDamageType				=	copyFrom.useDamageType;
		useModifierType				=	copyFrom.useModifierType;
		damageTypes					=	copyFrom.damageTypes;
		modifierTypes				=	copyFrom.modifierTypes;
	}

	public override	SimEventBehaviour		Clone()
	{
		SimChargeEffectModifier	clonedEB	=	new SimChargeEffectModifier(this);
		return	clonedEB;
	}

	public override	void					OnInvoke(BlackSimManager simManager)
	{
		ShowKicker(simManager);
		base.OnInvoke(simManager);
	}

	public override	SimEventTriggerResults		OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
	{
		if (CheckTrigger(triggerType, effectVar, extraParam))
		{
			fpInt32	triggerAmount =	fpInt32.kZero;
			
			if (parameters.effectValueType == SimEffectValueType.Percent)
			{
				// Percent scales the incoming value: 200 with effectValue 25 adds 200 * 25 / 100 =
				// 50.
				triggerAmount = originalValue * (fpInt32)parameters.effectValue / (fpInt32)100;
			}
			else 
			{
				triggerAmount = SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
			}

			adjustedValue	+=	triggerAmount;
			activationDuration		=	0;
			expireType				=	SimEffectConditions.NONE;
			OnExpireRefreshIcon(simManager);
		}
		// Continue is returned whether or not anything matched.
		return	SimEventTriggerResults.Continue;
	}

	public override	bool					Validate()
	{
		return base.Validate();
	}


	/// <summary>
	/// extraParam arrives here as the stat name for RECEIVE_STAT_MOD checks; each list is consulted
	/// only when its use flag is set and the trigger type matches.
	/// </summary>
	private	bool	CheckTrigger(string triggerType, SimEffectVariables effectVar, string statModType)
	{
		if (useDamageType && triggerType == SimEventTriggerTypes.RECEIVE_DMG)
		{
			foreach (var type in damageTypes)
			{
				if (type == effectVar.damageAffinityType) return true;
			}
		}

		if (useModifierType && triggerType == SimEventTriggerTypes.RECEIVE_STAT_MOD)
		{
			foreach (var type in modifierTypes)
			{
				if (type == statModType) return true;
			}
		}
		return	false;
	}
}
