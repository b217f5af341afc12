/*
 * Spawns, tracks and removes the visual effects for one effect on a target agent across its
 * lifecycle. InvokeBehaviour (after a quarter-second delay), RefreshBehaviour and TriggerBehaviour
 * each fetch the VFX package for one call type, filtered by parentBehaviourId. For each entry they
 * pick the agent the effect is placed on, spawn it, and record the spawned transform together with
 * its VFXInfo. RemoveEffects expires every recorded instance through VFXManager and empties the
 * record. ExpireBehaviour calls RemoveEffects first, then spawns the expire or triggered package
 * without recording it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventBehaviourPlayback
{
    /// <summary>
    /// Passed to GetVFXTargetAgent as one of the agents an entry's vfxTargetAgentType can resolve
    /// to.
    /// </summary>
    public VisualPlayerAgent sourceAgent;
    public VisualPlayerAgent targetAgent;
    public EventBehaviourScriptableObject eso;
    /// <summary>
    /// Stays null until a recording spawn method runs, so RemoveEffects on a never-invoked playback
    /// does nothing; entries are kept until RemoveEffects clears them.
    /// </summary>
    private List<InstanceInformation> instanceInformationList;

    /// <summary>
    /// Passed to every GetFxPackage call so only the VFX for this parent behaviour are returned.
    /// </summary>
    public int parentBehaviourId = -1;
    public int effectInstanceId = -1;

    /// <summary>
    /// Pairs a spawned transform with the VFXInfo that produced it, because ExpireVFX needs that
    /// entry's subEffectSelected as well as the transform.
    /// </summary>
    private class InstanceInformation
    {
        public Transform transform;
        public VFXInfo info;

        public InstanceInformation(Transform transform, VFXInfo info)
        {
            this.transform = transform;
            this.info = info;
        }
    }

	/// <summary>
	/// Coroutine: waits 0.25 seconds of scaled game time, spawns the OnEffectInvoke package, then
	/// yields one more frame before finishing.
	/// </summary>
	public IEnumerator InvokeBehaviour(int roundsRemaining)
	{
	    yield return new WaitForSeconds(0.25f);
		if (targetAgent != null && eso != null && eso != null)
		{
            if (instanceInformationList == null)
            {
                instanceInformationList = new List<InstanceInformation>();
            }
	        List<VFXInfo> fxPackage = eso.GetFxPackage(CallType.OnEffectInvoke, parentBehaviourId);

	        for (int i = 0; i < fxPackage.Count; ++i)
	        {
	            // Resolves which agent this entry is placed on from its vfxTargetAgentType,
	            // choosing among the target and source agents.
	            VisualPlayerAgent vfxTargetAgent = FXAssetLinkage.GetVFXTargetAgent(fxPackage[i].vfxTargetAgentType, targetAgent, sourceAgent, targetAgent);
                Transform transform = FXAssetLinkage.SpawnVFX(fxPackage[i], vfxTargetAgent, true);
                // Recorded even when SpawnVFX returned null, so the list gets one entry per
                // package entry.
                InstanceInformation instanceInformation = new InstanceInformation(transform, fxPackage[i]);
	            instanceInformationList.Add(instanceInformation);
	            if (transform == null && fxPackage[i].prefab != null)
	            {
	                continue;
	            }
	        }
		}
        yield return null;
	}
    
    /// <summary>
    /// Same as InvokeBehaviour but for OnEffectUpdate and without the delay; earlier instances are
    /// not removed, so repeated refreshes add to the list until RemoveEffects runs.
    /// </summary>
    public IEnumerator RefreshBehaviour()
    {
        if (targetAgent != null && eso != null && eso != null)
        {
            if (instanceInformationList == null)
            {
                instanceInformationList = new List<InstanceInformation>();
            }
            List<VFXInfo> fxPackage = eso.GetFxPackage(CallType.OnEffectUpdate, parentBehaviourId);

            for (int i = 0; i < fxPackage.Count; ++i)
            {
                VisualPlayerAgent vfxTargetAgent = FXAssetLinkage.GetVFXTargetAgent(fxPackage[i].vfxTargetAgentType, targetAgent, sourceAgent, targetAgent);
                Transform transform = FXAssetLinkage.SpawnVFX(fxPackage[i], vfxTargetAgent, true);
                InstanceInformation instanceInformation = new InstanceInformation(transform, fxPackage[i]);
                instanceInformationList.Add(instanceInformation);
                if (transform == null && fxPackage[i].prefab != null)
                {
                    continue;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Hands each recorded transform back to VFXManager and then clears the list, so a second call
    /// finds nothing to expire.
    /// </summary>
    public void RemoveEffects()
    {
        if (instanceInformationList != null && instanceInformationList.Count > 0)
        {
            for (int i = 0; i < instanceInformationList.Count; i++)
            {
                if (instanceInformationList[i] != null)
                    GameplayServiceLocatorHelper.Get<VFXManager>().ExpireVFX(instanceInformationList[i].transform, instanceInformationList[i].info.subEffectSelected);
            }
            instanceInformationList.Clear();
        }
    }

    /// <summary>
    /// isConsumedType true selects the OnEffectTriggered package, false the OnEffectExpire package;
    /// these spawns are not added to the list, so a later RemoveEffects does not touch them.
    /// </summary>
    public void ExpireBehaviour(bool isConsumedType)
    {
        // Tracked invoke, refresh and trigger effects are removed before the closing effects are
        // spawned.
        RemoveEffects();

        if (targetAgent != null && eso != null && eso != null)
        {
            CallType callType = isConsumedType ? CallType.OnEffectTriggered : CallType.OnEffectExpire;
            List<VFXInfo> fxPackage = eso.GetFxPackage(callType, parentBehaviourId);
            for (int i = 0; i < fxPackage.Count; ++i)
            {
                VisualPlayerAgent vfxTargetAgent = FXAssetLinkage.GetVFXTargetAgent(fxPackage[i].vfxTargetAgentType, targetAgent, sourceAgent, targetAgent);
                Transform transform = FXAssetLinkage.SpawnVFX(fxPackage[i], vfxTargetAgent,true);
            }
        }
    }

    /// <summary>
    /// Synchronous counterpart of InvokeBehaviour for the OnEffectTriggered package; its spawns are
    /// recorded and are expired by RemoveEffects.
    /// </summary>
    public void TriggerBehaviour()
    {
        if (targetAgent != null && eso != null && eso != null)
        {
            if (instanceInformationList == null)
            {
                instanceInformationList = new List<InstanceInformation>();
            }
            List<VFXInfo> fxPackage = eso.GetFxPackage(CallType.OnEffectTriggered, parentBehaviourId);

            for (int i = 0; i < fxPackage.Count; ++i)
            {
                VisualPlayerAgent vfxTargetAgent = FXAssetLinkage.GetVFXTargetAgent(fxPackage[i].vfxTargetAgentType, targetAgent, sourceAgent, targetAgent);
                Transform transform = FXAssetLinkage.SpawnVFX(fxPackage[i], vfxTargetAgent, true);
                InstanceInformation instanceInformation = new InstanceInformation(transform, fxPackage[i]);
                instanceInformationList.Add(instanceInformation);
                if (transform == null && fxPackage[i].prefab != null)
                {
                    continue;
                }
            }
        }
    }

}
