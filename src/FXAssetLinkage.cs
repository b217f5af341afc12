/*
 * Spawns effect prefabs on a VisualPlayerAgent and plays their optional audio. An instance already
 * stored in the agent's currentEffects under the prefab's name is reused instead of spawned again.
 * Both spawn methods first ask VFXManager whether the prefab may spawn at all, and read facing and
 * parenting flags from a HitEffectHelper on the prefab. A new instance is recorded on the agent
 * only when VFXManager finds an ObjectSwitch for the selected sub-effect, and only recorded
 * instances are reused later. GetVFXTargetAgent picks which of three agents an effect goes to.
 */
using Lornetro;
using System;
using UnityEngine;

public class FXAssetLinkage
{
    //PFX spawn
    public static Transform SpawnHitVFX(VFXInfo vfx, VisualPlayerAgent source, VisualPlayerAgent target)
    {
        Transform result = null;

        // Null vfx or target returns null. A null prefab skips spawning but still plays the audio,
        // and the result stays null.
        if (vfx != null && target != null)
        {
            if (vfx.prefab != null)
            {
                // Returning here also skips the audio, unlike the null-prefab path.
                if (!VFXManager.ShouldSpawnVFX(vfx.prefab))
                {
                    return null;
                }

                // These defaults apply when the prefab has no HitEffectHelper: no facing and no
                // parenting.
                bool faceTarget = false;
                bool parent = false;
                Lornetro.HitEffectHelper hitEffcHelp = vfx.prefab.GetComponent<Lornetro.HitEffectHelper>();
                if (hitEffcHelp != null)
                {
                    faceTarget = hitEffcHelp.faceTarget;
                    parent = hitEffcHelp.parent;
                }

                // Instances are keyed by prefab name, so two prefabs sharing a name share one slot
                // on the target.
                string hashKey = vfx.prefab.name;
                // A reused instance only gets its sub-effect switch reactivated. Facing is not
                // applied again.
                if (target.currentEffects.TryGetValue(hashKey, out result))
                {
                    ObjectSwitch objSwitch = VFXManager.FindObjectSwitch(result, vfx.subEffectSelected);
                    if (objSwitch != null)
                    {
                        objSwitch.Activate(true);
                    }
                }
                else
                {
                    result = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(vfx.prefab, target, vfx.joint, parent, vfx.subEffectSelected);
                    ObjectSwitch objSwitch = VFXManager.FindObjectSwitch(result, vfx.subEffectSelected);
                    // An instance without a matching switch is not recorded, so the next call with
                    // this prefab spawns another one.
                    if (objSwitch != null)
                    {
                        target.AddVisualEffect(hashKey, result);
                    }

                    if (faceTarget)
                    {
                        if (source != null)
                        {
                            // The effect turns toward the source, and the next line zeroes its
                            // local X rotation so that only yaw and roll remain. With a null
                            // source the spawned orientation is kept.
                            result.LookAt(source.transform);
                            result.localEulerAngles = new Vector3(0, result.localEulerAngles.y, result.localEulerAngles.z);
                        }
                    }
                }
            }

            if (vfx.audioSourceObject != null)
            {
                Singleton<AudioManager>.Instance.PlaySound(vfx.audioSourceObject, target.transform);
            }
        }

        return result;
    }

    public static Transform SpawnVFX(VFXInfo vfx, VisualPlayerAgent target, bool bParent = false)
    {
        Transform result = null;

        if (vfx != null && target != null)
        {
            if (vfx.prefab != null)
            {
                if (!VFXManager.ShouldSpawnVFX(vfx.prefab))
                {
                    return null;
                }

                bool faceTarget = false;
                Lornetro.HitEffectHelper hitEffcHelp = vfx.prefab.GetComponent<Lornetro.HitEffectHelper>();
                if (hitEffcHelp != null)
                {
                    faceTarget = hitEffcHelp.faceTarget;
                    // When the prefab carries a HitEffectHelper, its parent flag replaces the
                    // caller's bParent argument.
                    bParent = hitEffcHelp.parent;
                }

                string hashKey = vfx.prefab.name;
                if (target.currentEffects.TryGetValue(hashKey, out result))
                {
                    ObjectSwitch objSwitch = VFXManager.FindObjectSwitch(result, vfx.subEffectSelected);
                    if (objSwitch != null)
                    {
                        objSwitch.Activate(true);
                    }
                }
                else
                {
                    result = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(vfx.prefab, target, vfx.joint, bParent, vfx.subEffectSelected);
                    string tagName = AnimBoneCache.GetJointName(vfx.joint);
                    ChangeParent parentSwitchVisual = target.transform.GetComponent<ChangeParent>();
                    if (parentSwitchVisual != null)
                    {
                        string initParentName = string.Empty;
                        if (parentSwitchVisual.InitialParent != null)
                        {
                            initParentName = parentSwitchVisual.InitialParent.ToString();
                        }

                        // The new effect moves under ChangeParent.NewParent, centred and
                        // unrotated, when the joint name contains the initial parent's text, or
                        // when the joint name is empty and no initial parent is set.
                        if (tagName.Contains(initParentName) || (string.IsNullOrEmpty(tagName) && parentSwitchVisual.InitialParent == null))
                        {
                            result.SetParent(parentSwitchVisual.NewParent);
                            result.localPosition = Vector3.zero;
                            result.localRotation = Quaternion.identity;
                        }
                    }

                    ObjectSwitch objSwitch = VFXManager.FindObjectSwitch(result, vfx.subEffectSelected);
                    if (objSwitch != null)
                    {
                        // Recorded only when a switch exists, as in SpawnHitVFX.
                        target.AddVisualEffect(hashKey, result);
                    }

                    if (faceTarget)
                    {
                        // Unlike SpawnHitVFX, the effect faces the agent it was spawned on rather
                        // than a source.
                        if (target != null)
                        {
                            result.LookAt(target.transform);
                            result.localEulerAngles = new Vector3(0, result.localEulerAngles.y, result.localEulerAngles.z);
                        }
                    }
                }
            }

            if (vfx.audioSourceObject != null)
            {
                Singleton<AudioManager>.Instance.PlaySound(vfx.audioSourceObject, target.transform);
            }
        }

        return result;
    }

    /// <summary>
    /// Default and any unlisted value return current, CasterSource returns source, and
    /// AffectedTarget returns target; the chosen agent may be null.
    /// </summary>
    public static VisualPlayerAgent GetVFXTargetAgent(VFXTargetAgentType targetType, VisualPlayerAgent current, VisualPlayerAgent source, VisualPlayerAgent target)
    {
        switch (targetType)
        {
            case VFXTargetAgentType.Default:
            default:
                return current;
            case VFXTargetAgentType.CasterSource:
                return source;
            case VFXTargetAgentType.AffectedTarget:
                return target;
        }

    }
}
