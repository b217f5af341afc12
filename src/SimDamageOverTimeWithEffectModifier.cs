/*
 * Deals damage over time to the agent it sits on and provokes bundled status effects with each
 * tick. Initialize fixes the per-turn amount and damage type; ShouldAddToActiveEffects decides
 * whether the effect lands and drops bundles the target is immune to; each OnUpdate, and OnInvoke
 * when triggerOnCast is set, applies one tick.
 */
using System;
using System.Collections.Generic;
using Lornetro;

[Serializable]
public class SimDamageOverTimeWithEffectModifier : SimEffectBehaviour
{
	[common.x.tinyjson.Exclude] // Exclude this from serialization.
	private	int					flatValue			=	0;

	/// <summary>
	/// Set from the effect total in Initialize; each tick rescales it through
	/// CalculateAbilityAmount.
	/// </summary>
	public	int					damagePerTurn		{ get; set; }

	public 	bool				triggerOnCast		=	false;

	[ReorderableList]
	public List<SimEffectBundle>	effectBundles;

	/*
	 * Public Methods
	 */
	public							SimDamageOverTimeWithEffectModifier() { }
	public						SimDamageOverTimeWithEffectModifier(SimDamageOverTimeWithEffectModifier copyFrom) : base(copyFrom)
	{
		flatValue					=	copyFrom.flatValue;
		triggerOnCast				=	copyFrom.triggerOnCast;
		damagePerTurn				=	copyFrom.damagePerTurn;
		effectBundles				=	SimEffectBundleEx.Clone(copyFrom.effectBundles);
	}

	public override	SimEventBehaviour	Clone()
	{
		SimDamageOverTimeWithEffectModifier clonedEB	=	new SimDamageOverTimeWithEffectModifier(this);
		return	clonedEB;
	}

	public override void				Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		base.Initialize(simManager, selfId, selfTargetId);

		flatValue								=	SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
		
		damagePerTurn							=	flatValue;

		// A TRUE affinity keeps the existing damageType; the result is written back so ticks use
		// it.
		damageType								=	(parameters.damageAffinityType == SimDamageTypes.TRUE) ? damageType : parameters.damageAffinityType;
		parameters.damageAffinityType			=	damageType;
	}

	public override bool				ShouldAddToActiveEffects(BlackSimManager simManager)
	{
		SimPlayerAgent effectTarget			=	simManager.GetAgentByID(instance.selfId);

		// A missing target or a non-negative damage type is added without further checks.
		if (effectTarget == null)
		{
			return true;
		}

		if (!SimBaseStatUtils.IsNegativeDamageType(parameters.damageAffinityType))
		{
			return true;
		}

		if (effectTarget.HasCondition(SimEffectId.DEAD_END, true) || effectTarget.HasCondition(SimEffectId.DEAD_YIELD, true))
		{
			return false;
		}

		// Without broad immunity the effect lands whole; with it, only the bundles whose status id
		// the target is immune to are removed, and the effect still lands.
		if (!effectTarget.HasExtendedImmunityToEffect(simManager, this, true))
		{
			return true;
		}

		var bundleIdsToRemove					=	new System.Collections.Generic.List<int>();
		foreach (SimEffectBundle effectBundle in this.effectBundles)
		{
			if (effectTarget.HasExtendedImmunityToEffect(simManager, effectBundle.statusEffectId, true))
			{
				bundleIdsToRemove.Add (effectBundle.statusEffectId);
			}
		}
		if (bundleIdsToRemove.Count > 0)
		{
			this.effectBundles.RemoveAll (x => bundleIdsToRemove.Contains (x.statusEffectId));
		}

		return true;
	}

	public override void				OnInvoke(BlackSimManager simManager)
	{
		base.OnInvoke(simManager);
		if (triggerOnCast)
		{
			// Applies one tick right after base.OnInvoke.
			OnUpdate(simManager);
		}
	}

	public override	SimEventState			OnUpdate(BlackSimManager simManager)
	{
		SimPlayerAgent playerAgent			=	simManager.GetAgentByID(instance.selfId);
		SimPlayerAgent sourceAgent			=	simManager.GetAgentByID(instance.sourceId);
		
		// An invisible target takes no damage this tick, but the base update still runs.
		if (playerAgent.isVisible)
		{
			int amount							=	SimBaseStatUtils.CalculateAbilityAmount(simManager, instance.sourceId, instance.selfId, parameters, damagePerTurn);
			playerAgent.AdjustHealthPoint(simManager, this, sourceAgent, parameters.damageAffinityType, amount, "", false);

			SimBaseStatUtils.ProvokeAllEffects(simManager, effectBundles, this, amount);
			ShowKicker(simManager);
		}

		return base.OnUpdate(simManager);
	}
}
