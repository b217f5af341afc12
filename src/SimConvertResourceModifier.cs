/*
 * Moves resources between energy and special when the effect expires. Initialize fixes a flat
 * amount; OnExpire then, by conversion type, drains one resource from the agent at selfTargetId
 * through TakeFromEnergy or TakeFromSpecial and grants the converted amount to the agent at
 * selfId, where one energy counts as 100 special. The kicker is shown for any type other than
 * None.
 */
using System;
using Lornetro;


[Serializable]
public class SimConvertResourceModifier : SimEffectBehaviour
{
	[common.x.tinyjson.Exclude] // Exclude this from serialization.
	private	int	amountValue = 0;

	public SimConvertType conversionModifiers;

	public					SimConvertResourceModifier() { }
	public					SimConvertResourceModifier(SimConvertResourceModifier copyFrom) : base(copyFrom)
	{
		conversionModifiers	=	copyFrom.conversionModifiers;
		amountValue			=	copyFrom.amountValue;
	}

	public override			SimEventBehaviour		Clone()
	{
		SimConvertResourceModifier	clonedEB	=	new SimConvertResourceModifier(this);
		return	clonedEB;
	}

	public override void	Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
	{
		base.Initialize(simManager, selfId, selfTargetId);
		amountValue			=	SimBaseStatUtils.CalculateEffectTotal(simManager, parameters, instance);
	}

	public override void	OnExpire(BlackSimManager simManager)
	{
		int	totalSpent		=	0;
		if (conversionModifiers != SimConvertType.None)
		{
			switch (conversionModifiers)
			{
				case SimConvertType.EnergyToSpecial:
				{
					totalSpent	=	this.TakeFromEnergy (simManager);
					// E.g. 3 energy drained becomes 300 special.
					totalSpent	=	totalSpent * 100;
					SimBaseStatUtils.ApplySpecial(simManager, instance.sourceId, instance.selfId, totalSpent, 0, true);
					break;
				}
				case SimConvertType.SpecialToEneregy:
				{
					totalSpent	=	this.TakeFromSpecial (simManager);
					// Rounds up: 250 special drained becomes 3 energy.
					totalSpent	=	(int)(Math.Ceiling(totalSpent / 100.0));
					SimBaseStatUtils.ApplyEnergy(simManager, instance.sourceId, instance.selfId, GlobalVars.InteractionOK, totalSpent, 0, true);
					break;
				}
				case SimConvertType.EnergyToEnergy:
				{
					totalSpent	=	this.TakeFromEnergy (simManager);
					SimBaseStatUtils.ApplyEnergy(simManager, instance.sourceId, instance.selfId, GlobalVars.InteractionOK, totalSpent, 0, true);
					break;
				}
				case SimConvertType.SpecialToSpecial:
				{
					SimPlayerAgent selfAgent		=	simManager.GetAgentByID(instance.sourceId);
					// Runs only if the source agent permits this effect id as a single-target use,
					// and records that use before draining.
					if (selfAgent.CanUseSingleTargetEffect(this.id))
					{
						selfAgent.UseSingleTargetEffect(this.id);

						totalSpent	=	this.TakeFromSpecial (simManager);
						SimBaseStatUtils.ApplySpecial(simManager, instance.sourceId, instance.selfId, totalSpent, 0, true);
					}
					break;
				}
				case SimConvertType.CurrentEnergyToSpecial:
				{
					// The Current variants differ only by passing true for useCurrentAmount to the
					// drain.
					totalSpent	=	this.TakeFromEnergy (simManager, true);
					totalSpent	=	totalSpent * 100;
					SimBaseStatUtils.ApplySpecial(simManager, instance.sourceId, instance.selfId, totalSpent, 0, true);
					break;
				}
				case SimConvertType.CurrentSpecialToEneregy:
				{
					totalSpent	=	this.TakeFromSpecial (simManager, true);
					totalSpent	=	(int)(Math.Ceiling(totalSpent / 100.0));
					SimBaseStatUtils.ApplyEnergy(simManager, instance.sourceId, instance.selfId, GlobalVars.InteractionOK, totalSpent, 0, true);
					break;
				}
				default:
					break;
			}
			// Shown even when the drain spent nothing.
			ShowKicker(simManager);
		}
		base.OnExpire(simManager);
	}
	/// <summary>
	/// Requests a negative change at selfTargetId, by effectValue as a percentage or amountValue as
	/// a flat amount, and negates the returned value to get the amount spent.
	/// </summary>
	private int		TakeFromEnergy(BlackSimManager simManager, bool useCurrentAmount = false)
	{
		int totalSpent = 0;
		if (parameters.effectValueType == SimEffectValueType.Percent)
		{
			totalSpent		=	-SimBaseStatUtils.ApplyEnergy(simManager, instance.sourceId, instance.selfTargetId, GlobalVars.InteractionOK, -parameters.effectValue, 0, useCurrentAmount);
		} else
		{
			totalSpent		=	-SimBaseStatUtils.ApplyEnergy(simManager, instance.sourceId, instance.selfTargetId, GlobalVars.InteractionOK, 0, -amountValue, useCurrentAmount);
		}
		return totalSpent;
	}
	/// <summary>
	/// Mirrors TakeFromEnergy for special.
	/// </summary>
	private int		TakeFromSpecial(BlackSimManager simManager, bool useCurrentAmount = false)
	{
		int totalSpent = 0;
		if (parameters.effectValueType == SimEffectValueType.Percent)
		{
			totalSpent		=	-SimBaseStatUtils.ApplySpecial(simManager, instance.sourceId, instance.selfTargetId, -parameters.effectValue, 0, useCurrentAmount);
		} else
		{
			totalSpent		=	-SimBaseStatUtils.ApplySpecial(simManager, instance.sourceId, instance.selfTargetId, 0, -amountValue, useCurrentAmount);
		}
		return totalSpent;
	}
}
