/*
 * Holds a SimChargeEffectModifier as this event behaviour asset's tunable object.
 */
using System;
using UnityEngine;
using Lornetro;

[Serializable]
public class EB_Template_Charge : EventBehaviourScriptableObject
{
	[SerializeField]
	public	SimChargeEffectModifier			simChargeModifier;

	public override SimTunableObject		GetTunableObject()
	{
		return	simChargeModifier;
	}

	public override void					SetTunableObject(SimTunableObject data)
	{
		// A non-null value of another tunable type throws InvalidCastException.
		simChargeModifier	=	(SimChargeEffectModifier)data;
	}
}
