/*
 * Lengthens the timed effects already on the agent when this behaviour initializes: the amount is
 * chosen once, then a callback over the agent's active effects adds it to each matching effect.
 */
using System;
using Lornetro;

[Serializable]
public class SimChangeDurationBehaviour : SimEffectBehaviour
{
	public bool applyToAllEffects;
	public int extendDurationAmount;

	public 			SimChangeDurationBehaviour() { }
	public 			SimChangeDurationBehaviour(SimChangeDurationBehaviour copyFrom) : base(copyFrom)
	{
		applyToAllEffects		=	copyFrom.applyToAllEffects;
		extendDurationAmount	=	copyFrom.extendDurationAmount;
	}

	public override	SimEventBehaviour		Clone()
	{
		SimChangeDurationBehaviour clonedEB	=	new SimChangeDurationBehaviour(this);
		return	clonedEB;
	}

	public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		base.Initialize(simManager, selfId, selfTargetId);
		// A nonzero effectValue wins; effectValue 0 with extendDurationAmount 2 adds 2, and a
		// total of 0 skips the scan entirely.
		int durationTotal		=	(parameters.effectValue != 0 ? parameters.effectValue : extendDurationAmount);

		if (durationTotal != 0)
		{
			SimPlayerAgent selfAgent	=	simManager.GetAgentByID(instance.selfId);
			selfAgent.HasActiveEffectWithParams(

				delegate(SimEffectBehaviour effect)
				{
					if (applyToAllEffects || effectCategory == effect.effectCategory)
					{
						// Effects with no positive duration are left unchanged.
						if (effect.activationDuration > 0)
						{
							effect.activationDuration	+=	durationTotal;
						}
					}

					return	false;
				}
			);
		}
	}
}
