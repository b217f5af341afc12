/*
 * Holds one SimTalismanStatStatus in an event-behaviour asset, which the generic tunable-object
 * accessors read and replace.
 */
using System;
using UnityEngine;
using Lornetro;
using common.x.tinyjson;

[System.Serializable]
public class EB_Talisman_Stat : EventBehaviourScriptableObject {
	
	[UnityEngine.SerializeField]
	public SimTalismanStatStatus talismanStatStatus;
	
	public EB_Talisman_Stat()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
		return talismanStatStatus;
	}
	public override void SetTunableObject(SimTunableObject data)
	{
		// An explicit cast, so null is stored as is and any other tunable type throws
		// InvalidCastException.
		this.talismanStatStatus = (SimTalismanStatStatus)data;
	}
}
