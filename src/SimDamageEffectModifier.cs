/*
 * Deals an instant hit to the agent it sits on and then spreads follow-up status effects. OnInvoke
 * checks both agents, resolves the damage type, computes base damage with a hit-quality bonus,
 * lets CheckForAdditionalEffects replace the normal path, and otherwise applies attackRepeatCount
 * hits with separate critical rolls, passing each hit's negated total to ResolveSubEffects.
 * OnUpdate does no further work.
 */
using System;
using System.Collections.Generic;
using Lornetro;

[Serializable]
public class SimDamageEffectModifier : SimEffectBehaviour
{
	/// <summary>
	/// Each repeat deals the same total, rolls its own critical and resolves sub-effects again.
	/// </summary>
	public int									attackRepeatCount			=	1;
	public int									criticalChance				=	 0;

	[ReorderableList]
	public List<SimEffectBundle>	effectBundles;

	public					SimDamageEffectModifier() { }
	public					SimDamageEffectModifier(SimDamageEffectModifier copyFrom) : base(copyFrom)
	{
		attackRepeatCount	=	copyFrom.attackRepeatCount;
		effectBundles		=	SimEffectBundleEx.Clone(copyFrom.effectBundles);
		criticalChance		=	copyFrom.criticalChance;
	}

	public override			SimEventBehaviour	Clone()
	{
		SimDamageEffectModifier clonedEB		=	new SimDamageEffectModifier(this);
		return	clonedEB;
	}

	public override void	Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		damageType				=	parameters.damageAffinityType;
		base.Initialize(simManager, selfId, selfTargetId);
	}

	public override void	OnInvoke(BlackSimManager simManager)
	{
		
		SimPlayerAgent	selfAgent			=	simManager.GetAgentByID(instance.selfId);
		SimPlayerAgent	sourceAgent			=	simManager.GetAgentByID(instance.sourceId);

		// A missing self or source agent ends the call without base.OnInvoke; so does an invisible
		// target.
		if (selfAgent == null || sourceAgent == null)
		{
			return;
		}

		if (selfAgent.isVisible)
		{
			bool	isNegativeEffect	=	SimBaseStatUtils.IsNegativeDamageType(parameters.damageAffinityType);

			if (isNegativeEffect)
			{
				if (sourceAgent.HasCondition(SimEffectId.SHIELD_BREAKER, false))
				{
					// A shield breaker on the source lasts only for the turn stored in it; a value
					// differing from the current agent turn counter removes it before damage is
					// computed.
					int storedSb		=	sourceAgent.GetConditionValue(SimEffectId.SHIELD_BREAKER);
					if (storedSb != simManager.ActiveState.matchReferee.agentTurnCounter)
					{
						sourceAgent.RemoveConditionEffect(simManager, SimEffectId.SHIELD_BREAKER, false);
					}
				}
			} else
			{
				// Non-negative types stop on a dead target; negative ones continue.
				if (selfAgent.isDead)
				{
					return;
				}
			}

			if (parameters.damageAffinityType == SimDamageTypes.RANDOM)
			{
				// Writing back into parameters keeps the rolled type for the hits and sub-effects
				// below.
				parameters.damageAffinityType	=	SimBaseStatUtils.GetRandomDamageType(simManager);
			}

			int		baseDmg					=	SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
			if (parameters.interactionModifierType == SimEffectValueType.Percent)
			{
				int interactionMod				= (parameters.hitQualityResult == InteractionResultType.GOOD) ? parameters.interactionValueGood : 0;
				interactionMod					= (parameters.hitQualityResult == InteractionResultType.PERFECT) ? parameters.interactionValuePerfect : interactionMod;
				// E.g. base 80 with a GOOD bonus of 25 gives 80 + 80 * 25 / 100 = 100.
				baseDmg							+= ((baseDmg * interactionMod) / 100);
			}


			int		total					=	SimBaseStatUtils.CalculateAbilityAmount(simManager, instance.sourceId, instance.selfId, parameters, baseDmg);

			// *** ADDITIONAL EFFECTS ***
			bool	overrideBaseDamage		=	false;
			total							=	SimBaseStatUtils.CheckForAdditionalEffects(simManager, instance.sourceId, instance.selfId, parameters, total, ref overrideBaseDamage);
			// When overrideBaseDamage is set, no hits or sub-effects are applied here.
			if (!overrideBaseDamage)
			{
				int externalCritBonus = 0;
				sourceAgent.HasActiveEffectWithParams(
					delegate(SimEffectBehaviour effect)
					{
						SimCaseCriticalChanceBehaviour effectModifier = effect as SimCaseCriticalChanceBehaviour;
						if (effectModifier != null)
						{
							// Sums criticalChancePercentage over every
							// SimCaseCriticalChanceBehaviour on the source.
							externalCritBonus	= externalCritBonus + effectModifier.criticalChancePercentage;
						}

						return false;
					}
				);

				for (int i = 0; i < attackRepeatCount; i++)
				{
					// Accuracy is added only for a configured chance strictly between 0 and 100:
					// 30 plus 10 external plus 5 accuracy gives 45, while 0 stays 0 plus the
					// external bonus.
					int		computeCritChance		=	(criticalChance > 0 && criticalChance < 100) ? criticalChance + externalCritBonus + sourceAgent.accuracyModifier : criticalChance + externalCritBonus;
					bool	isCritical				=	(computeCritChance >= simManager.Rng.Next(1, 100));
					string	isRedirected			=	(!parameters.isRedirected) ?  SimDamageTypes.IMMUNE: SimDamageTypes.REDIRECT;
					selfAgent.AdjustHealthPoint(simManager, this, sourceAgent, parameters.damageAffinityType, total, isRedirected, isCritical);

					// Sub-effects get the negated total as their pass amount.
					ResolveSubEffects(simManager, selfAgent, effectBundles, -total);
				}
			}
			
			// *** ADDITIONAL EFFECTS ***

			base.OnInvoke(simManager);
		}
	}


	/// <summary>
	/// For each bundle, builds the passed effect variables once, then for every agent named by its
	/// statusTarget rolls the trigger chance and adds the status effect on success.
	/// </summary>
	private void	ResolveSubEffects(BlackSimManager simManager, SimPlayerAgent selfAgent, List<SimEffectBundle> effectBundles, int passAmount)
	{
		if (effectBundles != null && effectBundles.Count > 0)
		{
			foreach (SimEffectBundle effectBundle in effectBundles)
			{
				SimEffectVariables effectVariables				=	SimBaseStatUtils.PassParamInfo (effectBundle, this, passAmount);
				
				List<int> targetList						=	SimBaseStatUtils.GetTargetListByName(simManager, instance, effectBundle.statusTarget);

				foreach (int targetId in targetList)
				{
					// Same accuracy rule as for crits, but taken from the damaged agent rather
					// than the source.
					int		computeTriggerChance		=	(effectBundle.triggerChance > 0 && effectBundle.triggerChance < 100) ? effectBundle.triggerChance + selfAgent.accuracyModifier : effectBundle.triggerChance;
					if (SimBaseStatUtils.ChanceTriggered(simManager, computeTriggerChance, selfAgent))
					{
						SimPlayerAgent	targetAgent		=	simManager.GetAgentByID(targetId);
						targetAgent.AddEffect (simManager, effectBundle.statusEffectId, instance.sourceId, instance.selfTargetId,
							effectVariables, instance.sourceTargetId);
					}
				}
			}
		}
	}

	public override SimEventState				OnUpdate(BlackSimManager simManager)
	{
		// Complete is reported on every update; the hits are delivered in OnInvoke.
		return SimEventState.Complete;
	}
}
