/*
 * Holds a SimChangeDurationBehaviour as this event behaviour asset's tunable object.
 */
using System;
using UnityEngine;
using Lornetro;

[Serializable]
public class EB_Template_ChangeDuration : EventBehaviourScriptableObject
{
	[SerializeField]
	public	SimChangeDurationBehaviour		simChangeDuration;

	public override SimTunableObject	GetTunableObject()
	{
		return	simChangeDuration;
	}

	public override void				SetTunableObject(SimTunableObject data)
	{
		// A non-null value of another tunable type throws InvalidCastException.
		simChangeDuration	=	(SimChangeDurationBehaviour)data;
	}
}
