/*
 * Rolls for an extra turn when the effect is invoked on its holder. The chance comes from the
 * trigger chance of the effect bundle that links this effect to its parent ability, but only when
 * that value is 0 or at least 100. Otherwise GlobalVars supplies a limit keyed by the agent's
 * current extra-turn count, picked by PVP, dungeon-style quest or campaign. A passed roll grants
 * the turn and, for a player agent, reduces the cooldown of every eddie agent; a failed roll
 * resets the agent's extra-turn count.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using Lornetro;
using AgentType = Lornetro.SimAgentTypes;

[Serializable]
public class SimCaseExtraTurnBehaviour : SimEffectBehaviour
{
	public SimCaseExtraTurnBehaviour()
	{
	}

	public SimCaseExtraTurnBehaviour(SimCaseExtraTurnBehaviour copyFrom)
		: base(copyFrom)
	{
	}

	public override SimEventBehaviour Clone()
	{
		return new SimCaseExtraTurnBehaviour(this);
	}


	public override void OnInvoke(BlackSimManager simManager)
	{
		var agent = simManager.GetAgentByID(instance.selfId);
		if (agent.HasEffect<SimCaseExtraTurnBehaviour>())
		{
			return; // while we still have this effect on, we don't get extra turn
		}

		// While extraTurnLockedByTrigger is set nothing is rolled, and base.OnInvoke is skipped as
		// well.
		if (!agent.extraTurnLockedByTrigger)
		{
			var extraTurnChance = GetExtraTurnChance(simManager, agent);
			if (SimBaseStatUtils.ChanceTriggered(simManager, extraTurnChance, agent))
			{
				// The kicker is shown only if the agent does not already hold the turn.
				if (!agent.hasTurn)
				{
					ShowKicker(simManager);
				}

				agent.SetExtraTurn();
				if (agent.agentType == AgentType.Player)
				{
					var pc = simManager.GetPlayerChallengerByAgentId(instance.selfId);
					for (int i = 0; i < pc.eddieAgents.Count; i++)
					{
						pc.eddieAgents[i].ReduceCooldown();
					}
				}
			}
			else
			{
				// After a failed roll, the next chance is looked up from the reset count.
				agent.ResetExtraTurnCount();
			}

			base.OnInvoke (simManager);
		}

	}

	private int GetTriggerChanceFromBundle(BlackSimManager simManager)
	{
		// Looks for the parent ability among effect tunables first and then among action tunables;
		// -1 means there is no bundle-owning parent or no bundle for this effect id.
		var abilityDict = simManager.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects, (int)SimLogicData.Type.Ability);
		SimTunableObject selectedAbility;
		if (!abilityDict.TryGetValue(parameters.parentBehaviourId, out selectedAbility))
		{
			var actionDict = simManager.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Actions, (int)SimLogicData.Type.Ability);
			actionDict.TryGetValue(parameters.parentBehaviourId, out selectedAbility);
		}

		var bundleAbility = selectedAbility as IEffectBundleOwner;
		if (bundleAbility == null)
		{
			return -1;
		}

		foreach (var bundle in bundleAbility.EffectBundles)
		{
			// The first bundle whose statusEffectId equals this effect's id supplies the chance.
			if (bundle.statusEffectId == this.id)
			{
				return bundle.triggerChance;
			}
		}

		return -1;
	}

	private int GetExtraTurnChance(BlackSimManager simManager, SimPlayerAgent agent)
	{
		if (parameters != null)
		{
			int triggerChanceOverride = GetTriggerChanceFromBundle(simManager);
			// Only 0, or 100 and above, override the limit. For example, a bundle chance of 50, or
			// the -1 not-found value, falls through to the mode-based limits.
			if (triggerChanceOverride == 0 || triggerChanceOverride >= 100)
			{
				return triggerChanceOverride;
			}
		}

		var totalAgentExtraTurnCount = agent.ExtraTurnCount;
		if (simManager.IsAPVPEnabled)
		{
			return GlobalVars.GetPvpExtraTurnLimit(totalAgentExtraTurnCount);
		}

		var questId = simManager.GetQuestId();
		var quest = (SimQuestDefinition) simManager.dataManager.GetTunableObjectOfType(SimDataTypes.Quest, questId, (int) SimLogicData.Type.Quest);
		// With no quest definition the chance is 100.
		if (quest == null)
		{
			return 100;
		}

		if (quest.eventType == SimQuestDefinition.EventType.Challenge ||
			quest.eventType == SimQuestDefinition.EventType.WorldBoss ||
			quest.eventType == SimQuestDefinition.EventType.DailyDungeon)
		{
			return GlobalVars.GetDungeonExtraTurnLimit(totalAgentExtraTurnCount);
		}

		return GlobalVars.GetCampaignExtraTurnLimit(totalAgentExtraTurnCount);
	}
}

[Serializable]
public class EB_Specific_ExtraTurn : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimCaseExtraTurnBehaviour simExtraTurnBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simExtraTurnBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simExtraTurnBehaviour = (SimCaseExtraTurnBehaviour) data;
	}
	
	#endregion
}
