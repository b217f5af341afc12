using System;

[Serializable]
public class SimModSelector
{
    [StringDropDown(typeof(Lornetro.SimPlayerAgentModTypes))]
    public string modifierType;

    [StringDropDown(typeof(SimStatModifier.ModifierSampleType))]
    public string sampleFrom;
}
