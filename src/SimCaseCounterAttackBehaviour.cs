/*
 * Lets an agent strike back when it is attacked with a negative damage type. The counterer is the
 * effect's holder or, in revenge mode, the agent that applied the effect. A counter fires only
 * when all of these hold: the counterer is available and has no current action, a chance roll
 * passes, the incoming effect is not a reflect, revenge or damage-over-time hit, and it is not
 * aimed at the attacker's own team. EB_Specific_CounterAttack is the asset wrapper that stores the
 * configured behaviour and hands it out as a tunable object.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using Lornetro;

[Serializable]
public class SimCaseCounterAttackBehaviour : SimEffectBehaviour
{
	/// <summary>
	/// When true, the counter is made by the agent with instance.sourceId instead of the holder
	/// with instance.selfId.
	/// </summary>
	public bool RevengeMode;
	/// <summary>
	/// Chance value handed to SimBaseStatUtils.ChanceTriggered each time an attack otherwise
	/// qualifies; defaults to 100.
	/// </summary>
	public int AttackTriggerChance = 100;

	public SimCaseCounterAttackBehaviour()
	{
	}

	/// <summary>
	/// Copies both tunable fields on top of the base copy, so Clone keeps the revenge mode and the
	/// chance.
	/// </summary>
	public SimCaseCounterAttackBehaviour(SimCaseCounterAttackBehaviour copyFrom)
		: base(copyFrom)
	{
		RevengeMode = copyFrom.RevengeMode;
		AttackTriggerChance = copyFrom.AttackTriggerChance;
	}

	public override SimEventBehaviour Clone()
	{
		return new SimCaseCounterAttackBehaviour(this);
	}

	/// <summary>
	/// Reflected hits, revenge hits and damage-over-time effects never set off a counter.
	/// </summary>
	private bool ShouldIgnoreEffect(BlackSimManager simManager, SimEffectVariables effectVariables)
	{
		return effectVariables.IsFromReflect || effectVariables.IsFromRevenge || IsEffectOrActionDOT(simManager, effectVariables);
	}

	/// <summary>
	/// Returns true when the source agent carries any talisman augment whose status effect sets
	/// dontCounterRevenge; augments of other effect types are skipped. A negative id means there is
	/// no source agent and yields false.
	/// </summary>
	private bool TargetAgentAugmentsShouldBeIgnored(BlackSimManager simManager, int sourceId)
	{
		if (sourceId < 0)
		{
			return false;
		}

		var sourceAgent = simManager.GetAgentByID(sourceId);
		foreach (var aug in sourceAgent.talismanAugmentsList)
		{
			var augEffect = aug.Effect as SimTalismanAugmentStatus;
			if (augEffect == null)
			{
				continue;
			}
			if (augEffect.dontCounterRevenge)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Compares against a fixed set of own-team target strings with case-sensitive equality; any
	/// other value counts as not targeting the own team.
	/// </summary>
	private bool IsTargetingOwnTeam(SimEffectVariables effectVariables)
	{
		return effectVariables.Target == "team" ||
			effectVariables.Target == "team character" ||
			effectVariables.Target == "charactersme" ||
			effectVariables.Target == "team characters" ||
			effectVariables.Target == "team agent" ||
			effectVariables.Target == "team agents" ||
			effectVariables.Target == "team all";
	}

	/// <summary>
	/// An effect counts as DOT if its parent behaviour is a DOT effect or, failing that, if any
	/// effect applied by that parent ability is one; the loop stops at the first match.
	/// </summary>
	private bool IsEffectOrActionDOT(BlackSimManager simManager, SimEffectVariables effectVariables)
	{
		var isDOT = simManager.IsEffectDOT(effectVariables.parentBehaviourId);
		if (!isDOT)
		{
			var effectIds = simManager.GetEffectIdsAppliedByAbility(effectVariables.parentBehaviourId);
			foreach (int effId in effectIds)
			{
				isDOT |= simManager.IsEffectDOT(effId);
				if (isDOT)
				{
					break;
				}
			}
		}
		return isDOT;
	}

	public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
	{
		// Other trigger types and non-negative damage types fall straight through to Continue.
		if (triggerType == "attacked" && SimBaseStatUtils.IsNegativeDamageType(effectVar.damageAffinityType))
		{
			var counterAgent = (RevengeMode) ? simManager.GetAgentByID(instance.sourceId) : simManager.GetAgentByID(instance.selfId);

			if (counterAgent != null)
			{
				// An unavailable agent has its active action removed before availability is tested
				// again in the condition below.
				if (!counterAgent.IsAvailable())
				{
					counterAgent.RemoveActiveAction(simManager);
				}

				if (counterAgent.IsAvailable()
					&& counterAgent.currentAction == null
					&& SimBaseStatUtils.ChanceTriggered(simManager, AttackTriggerChance, counterAgent)
					&& !ShouldIgnoreEffect(simManager, effectVar)
					&& !IsTargetingOwnTeam(effectVar))
				{
					// The primary action for the present time period becomes currentAction, which
					// the next lines queue and aim at the attacker.
					counterAgent.AssignAction(simManager, counterAgent.GetPrimaryActionId(counterAgent.primaryCharacterDefinition, SimTimePeriods.Present));
					counterAgent.behaviourComponent.AddAction(counterAgent.currentAction);
					counterAgent.targetManager.SetEnemyTarget(sourceAgent);

					// The cast assumes the primary action is a SimInteractionBehaviour; the action
					// is forced to resolve and flagged as revenge.
					var interAction = (SimInteractionBehaviour) counterAgent.currentAction;
					interAction.isForcedResolving = true;
					interAction.SetIsFromRevenge(true);
					// The counter ignores augments when the original attacker carries an augment
					// with dontCounterRevenge.
					interAction.IgnoreAugments = TargetAgentAugmentsShouldBeIgnored(simManager, effectVar.SourceId);
					ShowKicker(simManager);
				}
			}
		}

		// Returns Continue whether or not a counter fired.
		return SimEventTriggerResults.Continue;
	}
}

/// <summary>
/// SetTunableObject uses a direct cast, so passing a tunable of another type throws
/// InvalidCastException.
/// </summary>
[Serializable]
public class EB_Specific_CounterAttack : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimCaseCounterAttackBehaviour simCounterAttackBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simCounterAttackBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simCounterAttackBehaviour = (SimCaseCounterAttackBehaviour) data;
	}
	
	#endregion
}
