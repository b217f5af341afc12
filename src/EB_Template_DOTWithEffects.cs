/*
 * Holds a SimDamageOverTimeWithEffectModifier as this event behaviour asset's tunable object.
 */
using System;
using UnityEngine;
using Lornetro;

[Serializable]
public class EB_Template_DOTWithEffects : EventBehaviourScriptableObject
{
	[SerializeField]
	public	SimDamageOverTimeWithEffectModifier		simDOTModifier;

	public override SimTunableObject		GetTunableObject()
	{
		return	simDOTModifier;
	}

	public override void					SetTunableObject(SimTunableObject data)
	{
		// A non-null value of another tunable type throws InvalidCastException.
		simDOTModifier	=	(SimDamageOverTimeWithEffectModifier)data;
	}
}
