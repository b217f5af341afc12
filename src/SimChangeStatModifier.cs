/*
 * Applies a stat modifier to the agent it sits on and takes it back off at cleanup. Initialize
 * computes one amount scaled by hit quality, converts it for each listed stat, lets other effects
 * adjust it through a RECEIVE_STAT_MOD trigger and writes it to the agent. modifierValues records
 * what was applied per stat, so OnCleanUp can subtract it and a replacing effect of this type can
 * inherit it.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using GARLETOR;

[Serializable]
public class SimChangeStatModifier : SimEffectBehaviour
{
	[StringDropDown(typeof(SimPlayerAgentStatTypes))]
	public	List<string>		modifiedStat;
	/// <summary>
	/// Applied amount per stat, index-aligned with modifiedStat; allocated in Initialize only when
	/// nothing was inherited.
	/// </summary>
	private	int[]				modifierValues	=	null;

	public					SimChangeStatModifier() { }
	public					SimChangeStatModifier(SimChangeStatModifier copyFrom) : base(copyFrom)
	{
		modifiedStat		=	copyFrom.modifiedStat;
		// The list and array are shared with the source instance, not copied.
		modifierValues	=	copyFrom.modifierValues;
	}

	public override			SimEventBehaviour		Clone()
	{
		SimChangeStatModifier clonedEB	=	new SimChangeStatModifier(this);
		return	clonedEB;
	}

	public override void	Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		base.Initialize(simManager, selfId, selfTargetId);

		SimPlayerAgent	effectPlayerAgent	=	simManager.GetAgentByID(instance.selfId);

		if (modifierValues == null)
		{
			modifierValues					=	new int[modifiedStat.Count];
		}

		int	interactionBonus = this.CalculateInteractionMod();
		// E.g. an effect total of 50 with a PERFECT bonus of 20 gives 50 * 120 / 100 = 60.
		int totalAmount	=	SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance) * (interactionBonus + 100) / 100;

		for (int i = 0; i < modifiedStat.Count; i++)
		{
			int statAmount	=	totalAmount;
			if (parameters.effectValueType == SimEffectValueType.Percent)
			{
				int statValue = SimBaseStatUtils.GetAgentStatByModType(effectPlayerAgent, modifiedStat[i], true);
				// Percent turns the amount into a share of the stat: 60 against a stat of 300
				// gives 20; a non-positive stat gives 0.
				statAmount = statValue > 0 ? totalAmount * 100 / statValue : 0;
			}

			// Keeps the larger magnitude of the inherited and new amounts, so a weaker
			// reapplication does not shrink the modifier.
			if (Math.Abs(statAmount) > Math.Abs(modifierValues[i]))
			{
				modifierValues[i]				=	statAmount;
			}

			fpInt32 extraValue	=	 fpInt32.kZero;
			string extraString	=	"";

			effectPlayerAgent.TriggerEffectEvents(simManager, SimEventTriggerTypes.RECEIVE_STAT_MOD, effectPlayerAgent, parameters, modifierValues[i], ref extraValue, ref extraString, modifiedStat[i]);

			// Trigger adjustments are stored as well, so cleanup removes them too.
			modifierValues[i]					+=	extraValue.ToInt();

			SimBaseStatUtils.SetAgentStatModifierByType(effectPlayerAgent, modifiedStat[i], modifierValues[i], true);
		}
	}

	public override	void	OnInvoke(BlackSimManager simManager)
	{
		ShowKicker(simManager);
		base.OnInvoke(simManager);
	}

	public override void	OnCleanUp(BlackSimManager simManager)
	{
		SimPlayerAgent effectPlayerAgent		=	simManager.GetAgentByID(instance.selfId);
		for (int i = 0; i < modifiedStat.Count; i++)
		{
			SimBaseStatUtils.SetAgentStatModifierByType(effectPlayerAgent, modifiedStat[i], -modifierValues[i], true);
		}

		base.OnCleanUp(simManager);
	}

	public override void	OnOverrideByNewEffect(BlackSimManager bSimManager, SimEffectBehaviour sebNew, SimPlayerAgent selfAgent)
	{
		SimChangeStatModifier prevBuff	= sebNew as SimChangeStatModifier;
		if (prevBuff != null)
		{
			// The replacing effect's Initialize then compares against these amounts and its
			// cleanup removes them.
			prevBuff.modifierValues		=	modifierValues;
		}

		base.OnOverrideByNewEffect(bSimManager, sebNew, selfAgent);
	}

	private int CalculateInteractionMod()
	{
		int interactionMod = 0;

		if (parameters.interactionModifierType == SimEffectValueType.Percent)
		{
			// PERFECT overrides GOOD; any other result, or a non-Percent modifier type, gives 0.
			interactionMod		= (parameters.hitQualityResult == InteractionResultType.GOOD) ? parameters.interactionValueGood : 0;
			interactionMod		= (parameters.hitQualityResult == InteractionResultType.PERFECT) ? parameters.interactionValuePerfect : interactionMod;
		}
		return interactionMod;
	}
}
