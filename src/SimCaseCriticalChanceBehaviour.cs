/*
 * Holds a critical chance percentage for a sim effect. Initialize reads it from the parameters'
 * effectValue. When a newer effect overrides this one, the newcomer is initialized on the holder
 * and its percentage is added to this one's, so repeated applications stack.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using Lornetro;

[Serializable]
public class SimCaseCriticalChanceBehaviour : SimEffectBehaviour
{
	public SimCaseCriticalChanceBehaviour()
	{
	}

	public SimCaseCriticalChanceBehaviour(SimCaseCriticalChanceBehaviour copyFrom)
		: base(copyFrom)
	{
		criticalChancePercentage = copyFrom.criticalChancePercentage;
	}

	/// <summary>
	/// Marked Exclude, so it is not stored with the tuned data; Initialize fills it in and the copy
	/// constructor carries it over.
	/// </summary>
	[Exclude]
	public int criticalChancePercentage
	{
		get;
		set;
	}

	public override SimEventBehaviour Clone()
	{
		return new SimCaseCriticalChanceBehaviour(this);
	}

	public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		base.Initialize(simManager,selfId, selfTargetId);
		criticalChancePercentage = parameters.effectValue;
	}

	public override void OnOverrideByNewEffect(BlackSimManager bSimManager, SimEffectBehaviour sebNew, SimPlayerAgent selfAgent)
	{
		// The new effect is initialized with the holder's id and a target of -1 so its percentage
		// is set before it is added. For example, 10 held plus 15 incoming gives 25; an override
		// of another type adds nothing.
		sebNew.Initialize(bSimManager, selfAgent.GetObjectId(), -1);
		var effect = sebNew as SimCaseCriticalChanceBehaviour;

		if (effect != null)
		{
			criticalChancePercentage += effect.criticalChancePercentage;
		}

		base.OnOverrideByNewEffect(bSimManager, sebNew, selfAgent);
	}

	public override bool Validate ()
	{
		return base.Validate();
	}
}

[Serializable]
public class EB_Specific_CriticalChance : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimCaseCriticalChanceBehaviour simCriticalChanceBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simCriticalChanceBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simCriticalChanceBehaviour = (SimCaseCriticalChanceBehaviour) data;
	}
	
	#endregion
}
