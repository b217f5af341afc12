/*
 * Provokes a set of effect bundles when the effect expires and may add the effect again. It aims
 * at the stored target or, if that target died and stopAttackAfterKill is off, at the holder's
 * newly selected enemy. It then emits an animation event, provokes effectBundles with the computed
 * effect total and increments the holder's resetCounter. While that counter stays below
 * maxRepeatCount and the holder is available, a chance roll re-adds the same effect to the holder.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using System.Collections.Generic;
using Lornetro;

[Serializable]
public class SimCaseResetAbilityBehaviour : SimEffectBehaviour
{
	public bool stopAttackAfterKill;

	[ReorderableList]
	public List<SimEffectBundle> effectBundles;

	/// <summary>
	/// Initialize copies this into parameters.effectTriggerChance unless it is negative, in which
	/// case the parameter keeps its own chance.
	/// </summary>
	public int subsequentTriggerChance = 100;
	/// <summary>
	/// resetCounter lives on the agent, so this cap counts across every re-added copy. With 5, a
	/// roll happens only after the counter reaches 1 to 4.
	/// </summary>
	public int maxRepeatCount = 5;

	public SimCaseResetAbilityBehaviour()
	{
	}

	public SimCaseResetAbilityBehaviour(SimCaseResetAbilityBehaviour copyFrom)
		: base(copyFrom)
	{
		effectBundles = SimEffectBundleEx.Clone(copyFrom.effectBundles);
		maxRepeatCount = copyFrom.maxRepeatCount;
		subsequentTriggerChance = copyFrom.subsequentTriggerChance;
		stopAttackAfterKill = copyFrom.stopAttackAfterKill;
	}

	public override SimEventBehaviour Clone()
	{
		return new SimCaseResetAbilityBehaviour(this);
	}

	public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		// The chance is overwritten before base initialization runs.
		if (subsequentTriggerChance >= 0)
		{
			parameters.effectTriggerChance = subsequentTriggerChance;
		}

		base.Initialize(simManager, selfId, selfTargetId);
	}

	public override void OnExpire(BlackSimManager simManager)
	{
		var selfAgent = simManager.GetAgentByID(instance.selfId);
		var targetAgent = simManager.GetAgentByID(instance.selfTargetId);

		if (targetAgent != null)
		{
			if (targetAgent.isDead)
			{
				if (stopAttackAfterKill)
				{
					// Ends the chain when the target died and stopAttackAfterKill is set;
					// base.OnExpire is skipped too.
					return;
				}

				var targetPC = simManager.GetPlayerChallengerByAgentId(instance.selfTargetId);
				targetAgent = selfAgent.targetManager.GetSelectedEnemy(simManager, targetPC);
				if (targetAgent == null)
				{
					// With no enemy left to select, the method also returns before base.OnExpire.
					return;
				}
				instance.selfTargetId = targetAgent.GetObjectId();
			}

			selfAgent.animationTriggerId++;
			var aimEvent = new BlackSimEvent(BlackSimEvent.Type.EffectAnimation, selfAgent, targetAgent, id);
			simManager.AddSimEvent(aimEvent);

			var resetEffectValue = SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
			SimBaseStatUtils.ProvokeAllEffects(simManager, effectBundles, this, resetEffectValue);


			selfAgent.resetCounter++;
			if (selfAgent.resetCounter < maxRepeatCount && selfAgent.IsAvailable() && SimBaseStatUtils.ChanceTriggered(simManager, parameters.effectTriggerChance, selfAgent))
			{
				// The re-added copy keeps the original source ids and the same parameters, so its
				// chance is the subsequent trigger chance.
				selfAgent.AddEffect(simManager, id, instance.sourceId, instance.sourceTargetId, parameters, instance.sourceTargetId);

				ShowKicker(simManager);
			}
		}

		base.OnExpire(simManager);
	}

	/// <summary>
	/// Reports completion on its first update.
	/// </summary>
	public override SimEventState OnUpdate(BlackSimManager simManager)
	{
		return SimEventState.Complete;
	}
}


[Serializable]
public class EB_Specific_ResetEffects : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimCaseResetAbilityBehaviour simResetAbilityBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simResetAbilityBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simResetAbilityBehaviour = (SimCaseResetAbilityBehaviour) data;
	}
	
	#endregion
}
