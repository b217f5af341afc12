/*
 * Serializable records set up in the inspector to describe effects. Each names a prefab to spawn
 * and an optional audio source prefab, and some also carry a joint and an audio start delay.
 */
using System;
using UnityEngine;

[Serializable]
public partial class VFXInfo
{
    [Tooltip("The VFX prefab to be spawned.")]
    public Transform prefab;
    [Tooltip("The VFX prefab to be spawnedfor XL enemies.")]
    public Transform XLPrefab;
    [Tooltip("The AudioSource prefab to be spawned.")]
    public GameObject audioSourceObject;
    /// <summary>
    /// Names the sub-effect whose ObjectSwitch the spawn code looks up and activates on an
    /// instance.
    /// </summary>
    [CustomTextPopup]
    [Tooltip("Only used for some VFX")]
    public string subEffectSelected;
    /// <summary>
    /// Chosen from a dropdown built from SimEventDamageTypes; empty by default.
    /// </summary>
    [StringDropDown(typeof(Lornetro.SimEventDamageTypes))]
    public string eventType = "";
}

[Serializable]
public class CFXInfo
{
    [Tooltip("The VFX prefab to be spawned.")]
    public Transform VFXPrefabObject;
    [Tooltip("The AudioSource prefab to be spawned.")]
    public GameObject audioSourceObject;
    /// <summary>
    /// Defaults to the torso joint.
    /// </summary>
    public AgentJoint joint = AgentJoint.TORSO;
    public float audioStartDelay;
}

[Serializable]
public class SFXInfo
{
    [Tooltip("The AudioSource prefab to be spawned.")]
    public GameObject audioSourceObject;
    public float audioStartDelay;
}

[Serializable]
public class VFXTutInfo
{
    [Tooltip("The VFX prefab to be spawned.")]
    public Transform prefab;
    [Tooltip("The AudioSource prefab to be spawned.")]
    public GameObject audioSourceObject;
}
