/*
 * Holds a SimDamageEffectModifier as this event behaviour asset's tunable object.
 */
using System;
using UnityEngine;
using Lornetro;

[Serializable]
public class EB_Template_DamageWithEffects : EventBehaviourScriptableObject
{
	[SerializeField]
	public	SimDamageEffectModifier  simDamageBehaviour;

	public override SimTunableObject		GetTunableObject()
	{
		return	simDamageBehaviour;
	}

	public override void					SetTunableObject(SimTunableObject data)
	{
		// A non-null value of another tunable type throws InvalidCastException.
		simDamageBehaviour	=	(SimDamageEffectModifier)data;
	}
}
