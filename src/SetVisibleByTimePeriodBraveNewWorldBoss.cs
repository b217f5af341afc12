/*
 * Drives the lighting of the named material on a set of skinned mesh renderers according to the
 * time period. On Awake, per-renderer instances of each matching material are collected.
 * OnTimeShift stores the period and writes a light direction and a light ramp texture into every
 * collected material. Enabling the component subscribes it to TimeShifter once, resets the period
 * to present and applies present after the end of the frame. alwaysUpdate can re-apply the values
 * every frame.
 */
using Lornetro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class SetVisibleByTimePeriodBraveNewWorldBoss : MonoBehaviour {
  [System.Serializable]
  public class TimeParams {
    public GameObject diffuseLight;
    public Texture2D lightRamp;
    public float lightRampHDRScale;

    public GameObject highEndSpecularDiffuseLight;
    public GameObject highEndDiffuseLight;
    public Texture2D highEndLightRampForSpecularDiffuseLight;
    public Texture2D highEndLightRampForDiffuseLight;
  }

  public TimeParams past;
  public TimeParams present;
  public TimeParams future;

  public string materialNameToUpdate = "Gem_Opaque3";

  public List<SkinnedMeshRenderer> renderersToUpdate;

  public bool alwaysUpdate = false;
  bool registeredCallback = false;

  List<Material> materialsToUpdate;

  /// <summary>
  /// Builds the lists here so Awake can run even when the serialized list is empty.
  /// </summary>
  public SetVisibleByTimePeriodBraveNewWorldBoss() {
    renderersToUpdate = new List<SkinnedMeshRenderer>();
    materialsToUpdate = new List<Material>();

    // forcing this current time period to coincide with
    // brave new worlds
    currentTimePeriod = SimTimePeriods.Present;
  }

  void Awake() {
    alwaysUpdate = false;
    // Material names are matched on the shared materials, but the per-renderer material at the
    // same index is stored. Writing to that instance therefore leaves other users of the shared
    // material unchanged.
    for (int planeIdx = 0; planeIdx < renderersToUpdate.Count; ++planeIdx) {
      SkinnedMeshRenderer smr = renderersToUpdate[planeIdx];
      for (int matIdx = 0; matIdx < smr.sharedMaterials.Length; ++matIdx) {
        if (smr.sharedMaterials[matIdx].name.Contains(materialNameToUpdate)) {
          materialsToUpdate.Add(smr.materials[matIdx]);
        }
      }
    }
  }

  void OnEnable() {
    // registeredCallback keeps OnEnable from subscribing twice, and keeps OnDisable and OnDestroy
    // from unsubscribing a handler that was never added.
    if (!registeredCallback) {
      TimeShifter.TimeShiftedEvent += OnTimeShift;
    }

    registeredCallback = true;
    
    // forcing this current time period to coincide with
    // brave new worlds
    currentTimePeriod = SimTimePeriods.Present;

    StartCoroutine(ChangeTime());
  }

  void OnDisable() {
    if (registeredCallback) {
      TimeShifter.TimeShiftedEvent -= OnTimeShift;
    }
    registeredCallback = false;
  }

  void OnDestroy() {
    if (registeredCallback) {
      TimeShifter.TimeShiftedEvent -= OnTimeShift;
    }
    registeredCallback = false;
  }

  IEnumerator ChangeTime() {
    yield return new WaitForEndOfFrame();
    OnTimeShift(SimTimePeriods.Present);
  }

  void UpdateValues() {
    // Past is the default, so any period that is neither present nor future gets the past
    // settings.
    TimeParams parms = past;
    if (currentTimePeriod == SimTimePeriods.Present) {
      parms = present;
    } else if (currentTimePeriod == SimTimePeriods.Future) {
      parms = future;
    }

    for (int matIdx = 0; matIdx < materialsToUpdate.Count; ++matIdx) {
      Material mat = materialsToUpdate[matIdx];
      // When the global maximum shader LOD is exactly 250, the two high-end lights and ramps are
      // used; any other LOD uses the single diffuse light with its HDR scale. The direction is
      // sent as the negated, normalized forward vector of the light's transform.
      if (Shader.globalMaximumLOD == 250) {
        mat.SetVector("_BNW_DiffuseLight", -parms.highEndSpecularDiffuseLight.transform.forward.normalized);
        mat.SetVector("_DiffuseLight", -parms.highEndDiffuseLight.transform.forward.normalized);
        mat.SetTexture("_BNW_LightRamp", parms.highEndLightRampForDiffuseLight);
        mat.SetTexture("_LightRamp", parms.highEndLightRampForSpecularDiffuseLight);
      } else {
        mat.SetVector("_DiffuseLight", -parms.diffuseLight.transform.forward.normalized);
        mat.SetTexture("_LightRamp", parms.lightRamp);
        mat.SetFloat("_lightRampHDRScale", parms.lightRampHDRScale);
      }
    }
  }

  void OnTimeShift(SimTimePeriods timePeriod) {
    currentTimePeriod = timePeriod;
    UpdateValues();
  }

  void Update() {
    if (alwaysUpdate) {
      UpdateValues();
    }
  }
}
