/*
 * A status effect that carries a list of talisman stat bundles. Its clone copies id and refers to
 * the same bundle list.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using GARLETOR;
using UnityEngine;

using common.x.tinyjson;

[Serializable]
public class SimTalismanStatStatus : SimEffectBehaviour
{
	#region Fields

	/// <summary>
	/// Marked for tinyjson to serialize.
	/// </summary>
	[Include]
	public List<SimTalismanStatBundle> statBundles;

	#endregion

	public SimTalismanStatStatus() : base()
	{
	}

	public SimTalismanStatStatus(SimTalismanStatStatus copyFrom) : base(copyFrom)
	{
		this.id = copyFrom.id;
		// Assigns the reference, so the clone and the source share one bundle list.
		this.statBundles = copyFrom.statBundles;
	}

	#region Override
	public override SimEventBehaviour Clone()
	{
		SimTalismanStatStatus clone = new SimTalismanStatStatus(this);
		return clone;
	}

	public override bool Validate()
	{
		// Adds no checks of its own and returns the base result.
		return base.Validate();
	}

	#endregion
}
