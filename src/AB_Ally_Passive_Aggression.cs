/*
 * Defines a passive behaviour and its scriptable-object wrapper. On invoke it removes team passive
 * effects at its own priority from the challenger fetched for its owner's faction and silences
 * that challenger's augments. On expiry it adds passive effects back to that challenger, copied
 * from the challenger fetched with the false flag, and lifts the silence. Both hooks do their own
 * work first and call the base hook last.
 */
using UnityEngine;
using Lornetro;

[System.Serializable]
public class SimAllyPassiveAggressionBehaviour : SimPassiveBehaviour
{
	
	public SimAllyPassiveAggressionBehaviour()
		: base()
	{
	}

	// Copy Constructor
	public SimAllyPassiveAggressionBehaviour(SimAllyPassiveAggressionBehaviour copyFrom) : base(copyFrom)
	{
	}	

	public override SimEventBehaviour Clone()
	{
		return new SimAllyPassiveAggressionBehaviour( this );
	}

	public override void OnInvoke(BlackSimManager simManager)
	{
		SimPlayerAgent sourceAgent = simManager.GetAgentByID(instance.selfId);
		SimPlayerChallenger sourceChallenger = simManager.GetPlayerChallengerByFaction(sourceAgent.faction);

		sourceChallenger.RemoveTeamPassiveEffects(effectPriority);
		sourceChallenger.SilenceAugments(true);
		base.OnInvoke(simManager);
	}

	public override void OnExpire( BlackSimManager simManager )
	{
		SimPlayerAgent sourceAgent = simManager.GetAgentByID(instance.selfId);
		SimPlayerChallenger sourceChallenger = simManager.GetPlayerChallengerByFaction(sourceAgent.faction, false);
		// This call matches the one in OnInvoke, so the challenger un-silenced here is the one
		// that was silenced there.
		SimPlayerChallenger oppositeChallenger = simManager.GetPlayerChallengerByFaction(sourceAgent.faction);

		oppositeChallenger.AddPassiveEffects(sourceChallenger);
		oppositeChallenger.SilenceAugments(false);
		base.OnExpire( simManager );
	}
}

[System.Serializable]
public class EB_Ally_Passive_Aggression : EventBehaviourScriptableObject
{	
	[SerializeField]
	public SimAllyPassiveAggressionBehaviour simAllyPasAgsBehaviour;
	
	public override SimTunableObject GetTunableObject()
	{
		return simAllyPasAgsBehaviour;
	}
	
	public override void SetTunableObject( SimTunableObject data )
	{
		// The direct cast throws InvalidCastException for any other tunable type.
		simAllyPasAgsBehaviour = (SimAllyPassiveAggressionBehaviour)data;
	}
}
