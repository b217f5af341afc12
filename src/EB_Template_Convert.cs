/*
 * Holds a SimConvertResourceModifier as this event behaviour asset's tunable object.
 */
using System;
using UnityEngine;
using Lornetro;

[Serializable]
public class EB_Template_Convert : EventBehaviourScriptableObject
{
	[SerializeField]
	public	SimConvertResourceModifier		simConvertResourceModifier;

	public override	SimTunableObject		GetTunableObject()
	{
		return	simConvertResourceModifier;
	}

	public override void					SetTunableObject(SimTunableObject data)
	{
		// A non-null value of another tunable type throws InvalidCastException.
		simConvertResourceModifier	=	(SimConvertResourceModifier)data;
	}
}
