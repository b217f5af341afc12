/*
 * Declares a serializable effect state holding an absorbed-damage count, an absorb modifier and a
 * duration, plus a scriptable-object wrapper that hands that state out and takes it back through
 * the tunable-object get and set pair.
 */
using UnityEngine;
using Lornetro;

[System.Serializable]
public class SimAbsorbStatus : SimEffectBehaviour
{
	private int absorbedDamage;

    private fpInt32_Serializable absorbMod = new fpInt32_Serializable();

    private int duration;

	public SimAbsorbStatus() : base()
	{
	}

	// Copy Constructor
	public SimAbsorbStatus( SimAbsorbStatus copyFrom ) : base( copyFrom )
	{
		absorbedDamage = copyFrom.absorbedDamage;
        absorbMod = copyFrom.absorbMod;
		duration = copyFrom.duration;
	}	

	/// <summary>
	/// Clone goes through the copy constructor, so any field added to this class must also be
	/// copied there or clones will lose it.
	/// </summary>
	public override SimEventBehaviour Clone()
	{
		SimAbsorbStatus newClone = new SimAbsorbStatus( this );
		return newClone;
	}

}

[System.Serializable]
public class EB_AbsorbStatus : EventBehaviourScriptableObject
{	
	// For DATA Serialization
	[SerializeField]
	public SimAbsorbStatus simAbsorbStatus;
	
	public override SimTunableObject GetTunableObject()
	{
		return simAbsorbStatus;
	}
	
	public override void SetTunableObject( SimTunableObject data )
	{
		// The direct cast throws InvalidCastException when data is another tunable type; a null
		// data is stored as null.
		simAbsorbStatus = (SimAbsorbStatus)data;
	}
}
