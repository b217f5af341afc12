/*
 * Applies a transformation to the holder when the effect expires. For AnimationController it marks
 * the holder as channeling and emits an animation controller change event. For CharacterSwap it
 * switches the holder's challenger to its next primary and emits an agent swap event. If
 * skipOpponentTurn is set, the opposing challenger also loses its turn. Only the
 * AnimationController branch sets isTransformed, which makes later expiries of that instance skip
 * the whole block.
 */
using System;
using GARLETOR;
using common.x.tinyjson;
using Lornetro;

[Serializable]
public partial class SimTransformModeBehaviour : SimEffectBehaviour
{
	public SimTransformModeBehaviour()
	{
	}

	public SimTransformModeBehaviour(SimTransformModeBehaviour copyFrom)
		: base(copyFrom)
	{
		transformType = copyFrom.transformType;
		skipOpponentTurn = copyFrom.skipOpponentTurn;
		// isTransformed is copied, so a clone of an instance that has already transformed will not
		// transform again.
		isTransformed = copyFrom.isTransformed;
	}

	public bool skipOpponentTurn;

	[Exclude]
	private bool isTransformed;

	public override SimEventBehaviour Clone()
	{
		return new SimTransformModeBehaviour(this);
	}

	public override void OnExpire(BlackSimManager simManager)
	{
		var selfAgent = simManager.GetAgentByID(instance.selfId);

		if (!isTransformed)
		{
			switch (transformType)
			{
				case TransformType.AnimationController:
					isTransformed = true;
					selfAgent.isChanneling = true;
					// Trigger animation change event
					var channellingEvent = new BlackSimEvent(BlackSimEvent.Type.AnimationControllerChange, selfAgent, selfAgent, 0);
					// The event carries a one-element int array left at zero.
					channellingEvent.iData = new int[1];
					simManager.AddSimEvent(channellingEvent);
					break;
				case TransformType.CharacterSwap:
					// Here false is passed with the holder's faction; the skip-turn step passes
					// true to reach the opponent.
					var selfChallenger = simManager.GetPlayerChallengerByFaction(selfAgent.faction, false);
					selfChallenger.SwapToNextPrimary(true);
					var swapEvent = new BlackSimEvent(BlackSimEvent.Type.AnimationAgentSwap, selfAgent, selfAgent, 0);
					simManager.AddSimEvent(swapEvent);
					break;
			}

			// Runs for either transform type, and for any other type value, as long as this
			// instance has not transformed yet.
			if (skipOpponentTurn)
			{
				var opponentPC = simManager.GetPlayerChallengerByFaction(selfAgent.faction, true);
				opponentPC.LoseTurn();
			}
		}

		base.OnExpire(simManager);
	}
}

[Serializable]
public class EB_Specific_Transform : EventBehaviourScriptableObject
{
	[UnityEngine.SerializeField]
	public SimTransformModeBehaviour simTransformModeBehaviour;

	#region implemented abstract members of EventBehaviourScriptableObject

	public override SimTunableObject GetTunableObject()
	{
		return simTransformModeBehaviour;
	}

	public override void SetTunableObject(SimTunableObject data)
	{
		simTransformModeBehaviour = (SimTransformModeBehaviour) data;
	}
	
	#endregion
}
