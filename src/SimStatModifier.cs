/*
 * Describes a modifier as an integer percentage applied to a named agent stat. Both the stat name
 * and the agent to sample from are strings restricted by dropdowns to constants of
 * SimPlayerAgentStatTypes and ModifierSampleType. Clone and the DeepClone extension make
 * independent copies, so arrays of modifiers can be edited without sharing instances.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;

[Serializable]
public class SimStatModifier
{

    public static class ModifierSampleType
    {
        public const string AffectedAgent = "AffectedAgent";
        public const string SourceAgent = "SourceAgent";
        public const string AffectedOpponent = "AffectedOpponent";
        public const string SourceTarget = "SourceTarget";
    }

    public int modifierPercentInHundred;

    [StringDropDown(typeof(Lornetro.SimPlayerAgentStatTypes))]
    public string modifierType;
    
    [StringDropDown(typeof(ModifierSampleType))]
    public string sampleFrom;

    public SimStatModifier()
    {
    }

    /// <summary>
    /// Without an explicit source, the stat is sampled from the affected agent.
    /// </summary>
    public SimStatModifier(int modPercent, string modType)
    {
        modifierPercentInHundred = modPercent;
        modifierType = modType;
        sampleFrom = ModifierSampleType.AffectedAgent;
    }

    public SimStatModifier(int modPercent, string modType, string modSampleFrom)
    {
        modifierPercentInHundred = modPercent;
        modifierType = modType;
        sampleFrom = modSampleFrom;
    }

    public SimStatModifier Clone()
    {
        return new SimStatModifier()
        {
            modifierPercentInHundred = this.modifierPercentInHundred,
            modifierType = this.modifierType,
            sampleFrom = this.sampleFrom
        };
    }
}

public static class SimStatModifierEx
{

    /// <summary>
    /// A null array returns null, but a null element makes Clone throw; the string fields can be
    /// shared because strings are immutable.
    /// </summary>
    public static SimStatModifier[] DeepClone(this SimStatModifier[] mods)
    {
        if (mods == null)
            return null;

        int count = mods.Length;
        SimStatModifier[] cloned = new SimStatModifier[count];
        for (int i = 0; i < count; i++)
        {
            cloned[i] = mods[i].Clone();
        }
        return cloned;
    }

}
