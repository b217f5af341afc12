/*
 * Selects a stat and the agent to sample it from, as dropdown-restricted strings like
 * SimStatModifier but with no percentage.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;

[Serializable]
public class SimStatSelector
{

    [StringDropDown(typeof(Lornetro.SimPlayerAgentStatTypes))]
    public string modifierType;
    
    [StringDropDown(typeof(SimStatModifier.ModifierSampleType))]
    public string sampleFrom;
}
