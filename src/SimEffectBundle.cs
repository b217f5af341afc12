/*
 * Describes one status effect application as plain fields, with choice-like settings kept as
 * strings whose defaults are enum names produced by ToString. Clone builds a new bundle field by
 * field, and the list extension calls it on every element to duplicate a whole effect list.
 */
using System;
using System.Collections.Generic;

using online.common.services.photon;

[Serializable]
public class SimEffectBundle
{
	public int statusEffectId;

	public int triggerChance = 100;

	public int statusDuration;

	[StringDropDown(typeof(SimSystemAgentTargeting.EffectTargetingMethods))]
	public string statusTarget;

	[StringDropDown(typeof(Lornetro.SimEventDamageTypes))]
	public string effectAffinity = EnumTargetAffinity.Any.ToString();

	[StringDropDown(typeof(SimEffectBundleApplicationTurn))]
	public string ApplyOnTurn = Lornetro.ApplicationTurn.ABILITY.ToString();

	public int percentInheritAmount;

	public int effectAmount;

	/// <summary>
	/// With no initializer this stays null until set; the string constants in ValueType below are
	/// the values meant for it.
	/// </summary>
	[StringDropDown(typeof(ValueType))]
	public string amountType;

    [StringDropDown(typeof(Lornetro.SimEffectStatusRuleType))]
	[common.x.tinyjson.ExcludeIfDefault]    
	public string statusRuleTypeOverride;

	public SimStatModifier[] secondaryModifiers;

	[StringDropDown(typeof(Lornetro.SimEffectExpireType))]
	public string ExpiryTypeOverride = Lornetro.SimEffectExpireType.Normal.ToString();

	[common.x.tinyjson.ExcludeIfDefault]
	public bool DontReflect;
	
	[common.x.tinyjson.Exclude]
	public bool IsFromRevenge {get;set;}
	[common.x.tinyjson.Exclude]
	public bool IsFromReflect {get;set;}
	
	[StringDropDown(typeof(EffectTriggerTime))]
	[common.x.tinyjson.ExcludeIfDefault("NotSet")]
	public string TriggerTimeOverride = EffectTriggerTime.NotSet.ToString();
	
	public SimEffectBundle()	{
	}

	/// <summary>
	/// Copies every field and property declared in this class: secondaryModifiers goes through
	/// DeepClone, and the rest are assigned directly. A member added later must also be added here,
	/// or copies will carry its default.
	/// </summary>
	public SimEffectBundle Clone()
	{
		var bundle = new SimEffectBundle
		{
			statusEffectId = this.statusEffectId,
			triggerChance = this.triggerChance,
			statusDuration = this.statusDuration,
			statusTarget = this.statusTarget,
			effectAffinity = this.effectAffinity,
			percentInheritAmount = this.percentInheritAmount,
			effectAmount = this.effectAmount,
			amountType = this.amountType,
			secondaryModifiers = this.secondaryModifiers.DeepClone(),
			ApplyOnTurn = this.ApplyOnTurn,
			IsFromReflect = this.IsFromReflect,
			IsFromRevenge = this.IsFromRevenge,
			ExpiryTypeOverride = this.ExpiryTypeOverride,
			statusRuleTypeOverride = this.statusRuleTypeOverride,
			DontReflect = this.DontReflect,
			TriggerTimeOverride = this.TriggerTimeOverride
		};

		return bundle;
	}

	/// <summary>
	/// Each constant's value equals its name, the same form as the enum-backed strings above.
	/// </summary>
	public static class ValueType
	{
		public const string FlatAmount = "FlatAmount";
		public const string PercentAmount = "PercentAmount";
	}
}

public static class SimEffectBundleEx
{
	/// <summary>
	/// A null list gives null, not an empty list. Element order is kept and capacity is preset to
	/// the source count. Elements must be non-null, because Clone is called on each one directly.
	/// </summary>
	public static List<SimEffectBundle> Clone(this List<SimEffectBundle> list)
	{
		if (list == null)
		{
			return null;
		}

		int count = list.Count;
		List<SimEffectBundle> newList = new List<SimEffectBundle>(count);
		for (int i = 0; i < count; i++)
		{
			newList.Add(list[i].Clone());
		}

		return newList;
	}
}
