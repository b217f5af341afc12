/*
 * Seals one randomly chosen ability of the holder when invoked. It collects the possible action
 * ids for the Energy, Extra1 and Extra2 action types under timeshift restraints. It picks one of
 * them with the sim manager's RNG and stores it in mySealedAbilityId. If no ids are found, nothing
 * is sealed, no kicker is shown and base.OnInvoke is not called.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using System.Collections.Generic;
using Lornetro;

[Serializable]
public class SimSealAbilityBehaviour : SimEffectBehaviour
{
	public SimSealAbilityBehaviour()
	{
		// -1 means no ability is sealed until OnInvoke picks one.
		mySealedAbilityId = -1;
	}

	public SimSealAbilityBehaviour(SimSealAbilityBehaviour copyFrom)
		: base(copyFrom)
	{
		effectBundles = SimEffectBundleEx.Clone(copyFrom.effectBundles);
		maxRepeatCount = copyFrom.maxRepeatCount;
		this.mySealedAbilityId = copyFrom.mySealedAbilityId;
	}

	[Exclude]
	public int mySealedAbilityId { get; set; }

	[ReorderableList]
	public List<SimEffectBundle> effectBundles;

	public int maxRepeatCount = 5;

	public override SimEventBehaviour Clone()
	{
		return new SimSealAbilityBehaviour(this);
	}

	public override void OnInvoke(BlackSimManager simManager)
	{
		var selfAgent = simManager.GetAgentByID(instance.selfId);
		var list = new List<int>();
		// Each call appends to the same list, building one pool across the three action types.
		selfAgent.GetPossibleActionIdsWithTimeshiftRestraint(simManager, SimActionType.Energy, list);
		selfAgent.GetPossibleActionIdsWithTimeshiftRestraint(simManager, SimActionType.Extra1, list);
		selfAgent.GetPossibleActionIdsWithTimeshiftRestraint(simManager, SimActionType.Extra2, list);

		if (list.Count > 0)
		{
			//Choose one sealed ability every time
			int sealedIdIndex = simManager.Rng.Next(0, list.Count);
			// Each invocation replaces any earlier sealed id with the new pick.
			mySealedAbilityId = list[sealedIdIndex];           

			ShowKicker(simManager);
			base.OnInvoke(simManager);
		}
	}

	private void AddAbilityID(List<int> abilityIDList, int abilityID)
	{
		if (abilityID > 0)
		{
			abilityIDList.Add(abilityID);
		}
	}
}

[Serializable]
public class EB_Specific_Seal : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimSealAbilityBehaviour simSealAbilityBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simSealAbilityBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simSealAbilityBehaviour = (SimSealAbilityBehaviour) data;
	}
	
	#endregion
}
