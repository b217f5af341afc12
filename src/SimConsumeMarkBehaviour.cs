/*
 * Turns marked statuses on the holder into a payoff when invoked. It counts the active
 * SimMarkedStatus effects and, if consumeMark is set, removes them. When triggerMark is set and at
 * least one mark was found, it provokes effectBundles with markDamageValue times the mark count.
 * markDamageValue is fixed at Initialize: the computed effect total for percent values, or the raw
 * effectValue otherwise.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using System.Collections.Generic;
using Lornetro;

[Serializable]
public class SimConsumeMarkBehaviour : SimEffectBehaviour
{
	public SimConsumeMarkBehaviour()
	{
	}

	public SimConsumeMarkBehaviour(SimConsumeMarkBehaviour copyFrom)
		: base(copyFrom)
	{
		triggerMark = copyFrom.triggerMark;
		consumeMark = copyFrom.consumeMark;
		effectBundles = SimEffectBundleEx.Clone(copyFrom.effectBundles);
		markDamageValue = copyFrom.markDamageValue;
	}

	[Exclude]
	public fpInt32 markDamageValue { get; set; }

	public bool triggerMark;
	public bool consumeMark;
	[ReorderableList]
	public List<SimEffectBundle> effectBundles;

	public override SimEventBehaviour Clone()
	{
		return new SimConsumeMarkBehaviour(this);
	}

	public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		base.Initialize(simManager, selfId, selfTargetId);

		markDamageValue = parameters.effectValueType == "percent"
			? SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance)
			: parameters.effectValue;
	}

	public override void OnInvoke(BlackSimManager simManager)
	{
		var numMarksFound = 0;

		var selfAgent = simManager.GetAgentByID(instance.selfId);
		// The predicate returns false for every effect, so it serves only to count marks.
		selfAgent.HasActiveEffectWithParams( (SimEffectBehaviour effect) => {

			var samo = effect as SimMarkedStatus;

			if (samo != null)
			{
				numMarksFound++;
			}

			return false;
		});

		// Marks are removed after counting, so the count still reflects the marks that were
		// present.
		if (consumeMark)
		{
			selfAgent.RemoveEffect<SimMarkedStatus>(simManager);
		}

		// With no marks found nothing is provoked, even when triggerMark is set.
		if (triggerMark && numMarksFound > 0)
		{
			ShowKicker(simManager);
			// For example, a mark value of 30 with 3 marks provokes the bundles with 90.
			SimBaseStatUtils.ProvokeAllEffects(simManager, effectBundles, this, (markDamageValue * numMarksFound).ToInt());
		}

		base.OnInvoke(simManager);
	}
}

[Serializable]
public class EB_Specific_ConsumeMark : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimConsumeMarkBehaviour simConsmMarkBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simConsmMarkBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simConsmMarkBehaviour = (SimConsumeMarkBehaviour) data;
	}
	#endregion
}
