/*
 * Pairs a team resource type with the agent a modifier samples from; the two-argument constructor
 * sets both fields, while the empty one leaves defaults.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;

[Serializable]
public partial class SimTeamResourceModifier
{

    [StringDropDown(typeof(SimStatModifier.ModifierSampleType))]
    public string sampleFrom;

    public SimTeamResourceModifier()
    {
    }

    public SimTeamResourceModifier(TeamResourceTypes modType, string modSampleFrom)
    {
        modifierType = modType;
        sampleFrom = modSampleFrom;
    }
}
