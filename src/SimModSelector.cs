/*
 * Pairs a stat type with the agent it is sampled from, each a string picked from a dropdown.
 */
using System;

[Serializable]
public class SimModSelector
{
    [StringDropDown(typeof(Lornetro.SimPlayerAgentStatTypes))]
    public string modifierType;

    [StringDropDown(typeof(SimStatModifier.ModifierSampleType))]
    public string sampleFrom;
}
