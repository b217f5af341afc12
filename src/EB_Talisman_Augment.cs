/*
 * Holds one SimTalismanAugmentStatus in an event-behaviour asset, which the generic tunable-object
 * accessors read and replace.
 */
using Lornetro;
using System;
using UnityEngine;
using common.x.tinyjson;

[System.Serializable]
public class EB_Talisman_Augment : EventBehaviourScriptableObject {
	
	[UnityEngine.SerializeField]
	public SimTalismanAugmentStatus talismanAugmentStatus;
	
	public EB_Talisman_Augment()
	{
	}

	public override SimTunableObject GetTunableObject()
	{
		return talismanAugmentStatus;
	}
	public override void SetTunableObject(SimTunableObject data)
	{
		// An explicit cast, so null is stored as is and any other tunable type throws
		// InvalidCastException.
		this.talismanAugmentStatus = (SimTalismanAugmentStatus)data;
	}
}
