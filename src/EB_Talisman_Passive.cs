/*
 * Holds one SimTalismanPassive in an event-behaviour asset, which the generic tunable-object
 * accessors read and replace.
 */
using Lornetro;
using System;
using UnityEngine;
using common.x.tinyjson;

[System.Serializable]
public class EB_Talisman_Passive : EventBehaviourScriptableObject {

	[UnityEngine.SerializeField]
	public SimTalismanPassive talismanPassive;
	
	public EB_Talisman_Passive()
    {
	}

	public override SimTunableObject GetTunableObject()
	{
		return talismanPassive;
	}
	public override void SetTunableObject(SimTunableObject data)
	{
		// An explicit cast, so null is stored as is and any other tunable type throws
		// InvalidCastException.
		this.talismanPassive = (SimTalismanPassive)data;
	}
}
