/*
 * Implements a mark effect: when a skill from another agent ends with a PERFECT hit, the marked
 * agent takes damage. The damage is either a percentage of one of its own stats or the triggering
 * value, and the mark is used up after one hit unless it is marked forever.
 */
using System;
using Lornetro;
using GARLETOR;
using online.common.services.photon;

[Serializable]
public class SimMarkedStatus : SimEffectBehaviour
{
    public bool markedForever;
    /// <summary>
    /// Any negative value, including the default -1, means the damage is the trigger's
    /// originalValue rather than a percentage of a stat.
    /// </summary>
    public int markDamagePercent = -1;
    [StringDropDown(typeof(SimPlayerAgentStatTypes))]
    public string modDamageBase = DamageBase.CUMULATIVE_DAMAGE;

    public SimMarkedStatus()
    {
    }

    public SimMarkedStatus(SimMarkedStatus copyFrom) : base(copyFrom)
    {
        markedForever = copyFrom.markedForever;
        markDamagePercent = copyFrom.markDamagePercent;
    }
    
    public override SimEventBehaviour Clone()
    {
        var clone = new SimMarkedStatus(this);
        return clone;
    }

    public override SimEventTriggerResults OnEventTrigger(BlackSimManager simManager, string triggerType, SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, SimEffectVariables effectVar, fpInt32 originalValue, ref fpInt32 adjustedValue, ref string dmgMagnitude, string extraParam = "")
    {
        // Self-inflicted skills never trigger the mark, and neither do non-skill actions, consumed
        // marks or marks with no duration left.
        if (sourceAgent == targetAgent)
        {
            return SimEventTriggerResults.Continue;
        }

        if (effectVar.parentActionCategory != SimActionCategory.Skill)
        {
            return SimEventTriggerResults.Continue;
        }
        
        if (isConsumed || activationDuration <= 0)
        {
            return SimEventTriggerResults.Continue;
        }

        if (triggerType == ActionTriggerType.AfterSkillEnds && effectVar.hitQualityResult == InteractionResultType.PERFECT)
        {
            // The damage lands on the agent that owns this effect, not on sourceAgent or
            // targetAgent.
            var selfAgent = simManager.GetAgentByID(instance.selfId);
            var dmgAmount = SimBaseStatUtils.GetAgentStatByType(selfAgent, modDamageBase);
            // The percentage is integer-scaled: a modDamageBase stat of 800 with markDamagePercent
            // 25 gives 800 * 25 / 100 = 200 damage.
            var dealDmg = markDamagePercent >= 0 ? dmgAmount * markDamagePercent / 100 : originalValue.ToInt();
            selfAgent.AdjustHealthPoint(simManager, this , selfAgent, ActionTriggerType.DamageSelf, -dealDmg, StatModifierType.DAMAGE_POINTS);
            // Consuming the mark also zeroes its duration and refreshes the icon, so the checks
            // above skip any later trigger.
            if (!markedForever)
            {
                isConsumed = true;
                activationDuration = 0;
                OnExpireRefreshIcon(simManager);
            }
        }

        return SimEventTriggerResults.Continue;
    }

    public override bool Validate()
    {
        return base.Validate();
    }
}
