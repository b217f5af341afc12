/*
 * A talisman passive that adds each bundle in effectList to the targets its statusTarget names,
 * with the owning agent as source. When talismanSetCount is positive, ApplyEffects first scales
 * bundle durations according to durationSampleSource. SimTalismanPassiveDurationSource supplies
 * the allowed values for that dropdown, and each constant equals its own name.
 */
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using UnityEngine;
using System;

using common.x.tinyjson;

/// <summary>
/// SimEffectDurationSource that the finite passive duration will use for evaluation
/// </summary>
public static class SimTalismanPassiveDurationSource
{
    public const string None = nameof(None),
        ActivationDuration = nameof(ActivationDuration),
        EffectDuration = nameof(EffectDuration);

    public static void GetAssignedAllies()
    {
    }
}

[Serializable]
public class SimTalismanPassive : SimPassiveBehaviour, IEffectBundleOwner
{
    [ReorderableList]
    public List<SimEffectBundle> effectList;
    [StringDropDown(typeof(SimTalismanPassiveDurationSource))]
    public string durationSampleSource = SimTalismanPassiveDurationSource.None;
    
    #region Constructor
    public SimTalismanPassive() : base()
    {
        // Every passive built through this constructor is marked as a passive spawn.
        parameters.isPassiveSpawn = true;
    }

    //Copying Construct
    public SimTalismanPassive(SimTalismanPassive copyFrom) : base(copyFrom)
    {
        durationSampleSource = SimTalismanPassiveDurationSource.None;
        
        // A null source list leaves effectList null here.
        if (copyFrom.effectList != null)
            effectList = SimEffectBundleEx.Clone(copyFrom.effectList);

        durationSampleSource = copyFrom.durationSampleSource;
    }
    #endregion

    [Exclude]
    IList<SimEffectBundle> IEffectBundleOwner.EffectBundles => effectList;

    public override SimEventBehaviour Clone()
    {
        SimTalismanPassive clone = new SimTalismanPassive(this);
        return clone;
    }

    
    public void ApplyEffects(BlackSimManager simManager, SimPlayerAgent agent, int talismanSetCount)
    {
        int agentId = agent.GetObjectId();
        instance.selfId = agentId;
        instance.sourceId = agentId;
        instance.selfTargetId = agentId;
        // All four ids point at the owning agent, so target names resolve relative to that agent.
        instance.sourceTargetId = agentId;

        // A count of zero or less, or the None source, leaves bundle durations as stored.
        if (talismanSetCount > 0)
        {
            switch (durationSampleSource)
            {
                case SimTalismanPassiveDurationSource.ActivationDuration:
                    for (int i = 0; i < effectList.Count; i++)
                    {
                        // Sets each bundle's duration to activationDuration times the count: an
                        // activationDuration of 2 with 3 sets gives 6.
                        effectList[i].statusDuration = this.activationDuration * talismanSetCount;
                    }
                    break;
                    
                case SimTalismanPassiveDurationSource.EffectDuration:
                    for (int i = 0; i < effectList.Count; i++)
                    {
                        // Scales the stored value in place, so each call multiplies it again. A
                        // duration of 2 with count 3 becomes 6, and a second call with the same
                        // count makes it 18.
                        effectList[i].statusDuration *= talismanSetCount;
                    }
                    break;
            }
        }
        
        for (int i = 0; i < effectList.Count; i++)
        {
            var bundle = effectList[i];
            var targets = SimBaseStatUtils.GetTargetListByName(simManager, instance, bundle.statusTarget);
                
            for (int j = 0; j < targets.Count; j++)
            {
                int targetId = targets[j];
                SimPlayerAgent targetAgent = simManager.GetAgentByID(targetId);
                // inheritAmount 0 is passed, and the result is flagged as a talisman passive spawn
                // before the effect is added.
                SimEffectVariables finVar = SimBaseStatUtils.PassParamInfo(bundle, this, inheritAmount: 0);

                finVar.isTalismanPassiveSpawn = true;
                targetAgent.AddEffect(simManager, bundle.statusEffectId, agentId, targetId, finVar, instance.sourceTargetId);
            }
        }
    }
    #region Object Validate
    public override bool Equals(object obj) {
        SimTalismanPassive aPassive = obj as SimTalismanPassive;
        if (aPassive == null) return false;
        // Equality uses only id, and GetHashCode returns that id to match.
        return aPassive.id == id;
    }

    public override int GetHashCode()
    {
        return id;
    }
    #endregion
}
