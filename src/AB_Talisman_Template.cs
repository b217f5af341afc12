/*
 * Pairs an interaction behaviour with its scriptable-object wrapper. Every override only forwards
 * to the base implementation, so instances act exactly like a plain SimInteractionBehaviour. The
 * wrapper stores and returns the behaviour as its tunable object.
 */
using UnityEngine;
using Lornetro;

[System.Serializable]
public class SimTalismanTemplateBehaviour : SimInteractionBehaviour
{
	
	public SimTalismanTemplateBehaviour()
		: base()
	{
	}

	// Copy Constructor
	public SimTalismanTemplateBehaviour( SimTalismanTemplateBehaviour copyFrom ) : base( copyFrom )
	{
	}	

	/// <summary>
	/// The copy constructor copies nothing beyond the base state, so a field added here must also
	/// be copied there for Clone to keep it.
	/// </summary>
	public override SimEventBehaviour Clone()
	{
		SimTalismanTemplateBehaviour newClone = new SimTalismanTemplateBehaviour( this );
		return newClone;
	}

	public override void OnInvoke(BlackSimManager simManager)
	{
		base.OnInvoke(simManager);
	}

	public override SimEventState OnUpdate(BlackSimManager simManager)
	{
		return base.OnUpdate(simManager);
	}

	protected override void ProcessUpdate(BlackSimManager simManager, InteractionResultType resultType)
	{
		base.ProcessUpdate(simManager, resultType);
	}

	public override void OnExpire( BlackSimManager simManager )
	{
		base.OnExpire( simManager );
	}

	public override bool Validate()
	{
		return base.Validate();
	}
	
}

[System.Serializable]
public class AB_Talisman_Template : InteractionEventScriptableObject
{	
	[SerializeField]
	public SimTalismanTemplateBehaviour simTaliTempBehaviour;
	
	public override SimTunableObject GetTunableObject()
	{
		return simTaliTempBehaviour;
	}
	
	public override void SetTunableObject( SimTunableObject data )
	{
		// The direct cast throws InvalidCastException for any other tunable type.
		simTaliTempBehaviour = (SimTalismanTemplateBehaviour)data;
	}
}
