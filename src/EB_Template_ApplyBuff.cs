/*
 * Holds one SimApplyStatusBuffBehaviour in an event-behaviour asset, which the generic
 * tunable-object accessors expose despite the field's different name.
 */
using System;
using UnityEngine;
using Lornetro;
using common.x.tinyjson;

[System.Serializable]
public class EB_Template_ApplyBuff : EventBehaviourScriptableObject {
	
	[UnityEngine.SerializeField]
	public SimApplyStatusBuffBehaviour simConditionBuffBehaviour;
	
	public EB_Template_ApplyBuff()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
		return simConditionBuffBehaviour;
	}
	public override void SetTunableObject(SimTunableObject data)
	{
		// An explicit cast, so null is stored as is and any other tunable type throws
		// InvalidCastException.
		this.simConditionBuffBehaviour = (SimApplyStatusBuffBehaviour)data;
	}
}
