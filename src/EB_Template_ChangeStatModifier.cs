/*
 * Holds a SimChangeStatModifier as this event behaviour asset's tunable object.
 */
using System;
using UnityEngine;
using Lornetro;

[Serializable]
public class EB_Template_ChangeStatModifier : EventBehaviourScriptableObject
{
	[SerializeField]
	public	SimChangeStatModifier		simStatModifier;

	public override SimTunableObject	GetTunableObject()
	{
		return	simStatModifier;
	}

	public override void				SetTunableObject(SimTunableObject data)
	{
		// A non-null value of another tunable type throws InvalidCastException.
		simStatModifier	=	(SimChangeStatModifier)data;
	}
}
