/*
 * Switches a scene between past, present and future by turning on only the objects listed for the
 * current period, pushing that period's fog ramp, shadow colour and rim colour into a
 * BlackShaderManager, and setting an integer on a list of animators. A TimeShifter event goes to
 * StartTimeTransition, which only records the periods and raises the refresh flag. The next Update
 * then runs Refresh, which starts a coroutine chain: CaptureCamera renders the transition effect,
 * ChangeTime applies visibility and shader values, and the animators are updated last.
 * ShouldDisable runs at every entry point and, on devices reporting low memory or no shadow
 * mapping, destroys the effect objects and cameras, so every later use null-checks them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Lornetro;

public partial class SetVisibleByTimePeriod : MonoBehaviour {
  /// <summary>
  /// The settings applied while one time period is current; one instance exists per period.
  /// </summary>
  [Serializable]
  public class TimeParameters {
    public Texture2D FogRampTex;

    public Color shadowColor = Color.black;

    public Color rimColor = Color.blue;

    public int timeAnimatorValue;

    /// <summary>
    /// Objects that are active only while this period is current and inactive in the other two.
    /// </summary>
    public List<GameObject> visibleList = new List<GameObject>();
  }

  public TimeParameters pastParameters = new TimeParameters();
  public TimeParameters presentParameters = new TimeParameters();
  public TimeParameters futureParameters = new TimeParameters();

  /// <summary>
  /// Setting this true makes the next Update run Refresh once and then clear it.
  /// </summary>
  [Button]
  public bool refresh;
  /// <summary>
  /// The period before the latest transition; Refresh compares it with the current period to pick
  /// the direction of the effect.
  /// </summary>
  private TimePeriod oldTimePeriod = TimePeriod.Present;
  private TimePeriod currentTimePeriod = TimePeriod.Present;

  [SerializeField]
  private AnimateMaterialParameter timeShiftFX;

  //The camera for the Time Shift FX
  [SerializeField]
  private Camera timeShiftFXCamera;

  //The camera for rendering the geometry which is going to be applied with the post processing
  [SerializeField]
  private Camera timeShiftCamera;
  BlackShaderManager _shaderManager;
  /// <summary>
  /// Looks up the manager on first use and caches it; Unity's boolean test on the object also
  /// treats a destroyed manager as missing and searches again.
  /// </summary>
  private BlackShaderManager shaderManager {
    get {
      if (!_shaderManager) {
        _shaderManager = FindObjectOfType<BlackShaderManager>();
      }

      return _shaderManager;
    }

    set { _shaderManager = value; }
  }

  /// <summary>
  /// Returns true only when the quality manager exists and reports a low-memory device or disabled
  /// shadow mapping; without a manager nothing is destroyed. The whole parent object of the effect
  /// is destroyed, but only the Camera components of the two cameras. The fields are nulled, so
  /// repeat calls do nothing more.
  /// </summary>
  bool ShouldDisable() {
    bool shouldDisable = false;
    if (Singleton<TalviNia.DeviceQualityManager>.Exists) {
      shouldDisable = Singleton<TalviNia.DeviceQualityManager>.Instance.LowMemoryDevice() ||
                      !Singleton<TalviNia.DeviceQualityManager>.Instance.ShadowMappingEnabled();
    }

    if (shouldDisable) {
      if (timeShiftFX != null) {
        Destroy(timeShiftFX.transform.parent.gameObject);
        timeShiftFX = null;
      }

      if (timeShiftFXCamera != null) {
        Destroy(timeShiftFXCamera);
        timeShiftFXCamera = null;
      }

      if (timeShiftCamera != null) {
        Destroy(timeShiftCamera);
        timeShiftCamera = null;
      }
    }

    return shouldDisable;
  }

  void Awake() {
    // Runs before AddListeners so that no finish handler is subscribed on an effect that is about
    // to be destroyed.
    ShouldDisable();
    AddListeners();

    // If no effect camera was assigned, it falls back to the Camera on the effect's parent and
    // keeps it off until CaptureCamera enables it.
    if (timeShiftFXCamera == null && timeShiftFX != null) {
      timeShiftFXCamera = timeShiftFX.transform.parent.GetComponent<Camera>();
      timeShiftFXCamera.enabled = false;
    }
  }

  void OnEnable() {
    ShouldDisable();
    shaderManager = FindObjectOfType<BlackShaderManager>();
    if (timeShiftCamera != null) {
      // The geometry camera stays inactive except during the two frames of CaptureCamera.
      timeShiftCamera.gameObject.SetActive(false);
    }

    StartCoroutine(ChangeTime());
  }

  void OnDestroy() {
    RemoveListeners();
  }

  public void Initialize(TimePeriod newTimePeriod = TimePeriod.Present) {
    ShouldDisable();
    shaderManager.Initialize();
    // Both periods are set equal and refresh is left unchanged, so no transition effect plays.
    currentTimePeriod = oldTimePeriod = newTimePeriod;
  }

  public void AddAffected(GameObject affectedObj) {
    ShouldDisable();
    // The new object's materials are registered first and then given the current period's values
    // at once, without waiting for the end of the frame.
    shaderManager.AddMaterials(affectedObj);
    InitForCurrentTime();
  }

  public void AddListeners() {
    TimeShifter.TimeShiftedEvent += OnTimeShift;

    if (timeShiftFX != null) {
      timeShiftFX.onFinishEvent += OnFinishAnimation;
    }
  }

  public void RemoveListeners() {
    TimeShifter.TimeShiftedEvent -= OnTimeShift;
    if (timeShiftFX != null) {
      timeShiftFX.onFinishEvent -= OnFinishAnimation;
    }
  }

  private void OnTimeShift(SimTimePeriods timePeriod) {
    StartTimeTransition(TimeShifter.GetTimePeriod(timePeriod));
  }

  public void StartTimeTransition(TimePeriod newTimePeriod) {
    // A request for the period that is already current is ignored. Otherwise the work waits for
    // Update, so several requests in one frame produce one Refresh that uses the last period.
    if (currentTimePeriod != newTimePeriod) {
      oldTimePeriod = currentTimePeriod;
      currentTimePeriod = newTimePeriod;
      refresh = true;
    }
  }

  private TimeParameters CurrentTimeParams() {
    TimeParameters parameters = null;
    // Any period other than these three leaves the result null.
    switch (currentTimePeriod) {
      case TimePeriod.Past:
        parameters = pastParameters;
        break;
      case TimePeriod.Present:
        parameters = presentParameters;
        break;
      case TimePeriod.Future:
        parameters = futureParameters;
        break;
    }
    return parameters;
  }

  private void UpdateShaderManagerParams(TimeParameters timeParams) {
    shaderManager.SetCustomMaterialParameter("_FogRampTex", timeParams.FogRampTex);
    shaderManager.SetCustomMaterialParameter("_EnvLightShadowColor", timeParams.shadowColor);
    shaderManager.SetCustomMaterialParameter("_RimColor", timeParams.rimColor);
    // The three values are only staged by the calls above; this call applies them to the
    // materials.
    shaderManager.UpdateAllMaterials();
  }

  /// <summary>
  /// Every listed object ends up active only if its list belongs to the current period. An object
  /// listed in several periods takes the state set by the last loop that contains it, and null
  /// entries are skipped.
  /// </summary>
  private void UpdateVisible() {
    foreach (GameObject go in pastParameters.visibleList) {
      if (go != null) {
        go.SetActive(currentTimePeriod == TimePeriod.Past);
      }
    }

    foreach (GameObject go in presentParameters.visibleList) {
      if (go != null) {
        go.SetActive(currentTimePeriod == TimePeriod.Present);
      }
    }

    foreach (GameObject go in futureParameters.visibleList) {
      if (go != null) {
        go.SetActive(currentTimePeriod == TimePeriod.Future);
      }
    }
  }

  IEnumerator ChangeTime() {
    UpdateVisible();
    // Visibility changes in this frame, while the shader values are applied only after the frame
    // has finished rendering.
    yield return new WaitForEndOfFrame();

    TimeParameters timeParams = CurrentTimeParams();
    UpdateShaderManagerParams(timeParams);
  }

  /// <summary>
  /// Called when the effect animation finishes; CaptureCamera leaves the effect camera on until
  /// this runs.
  /// </summary>
  void OnFinishAnimation() {
    if (timeShiftFXCamera != null) {
      timeShiftFXCamera.enabled = false;
    }
  }


  void InitForCurrentTime() {
    UpdateVisible();

    TimeParameters timeParams = CurrentTimeParams();
    UpdateShaderManagerParams(timeParams);
  }

  public List<Animator> timeAnimators;
  public string animatorTimeParameter = "";

  /// <summary>
  /// CaptureCamera renders the effect first, then ChangeTime applies the new period, and only then
  /// do the animators receive the new period's value.
  /// </summary>
  IEnumerator AnimateChangeTime() {
    yield return StartCoroutine(CaptureCamera());

    yield return StartCoroutine(ChangeTime());

    foreach (Animator animator in timeAnimators) {
      if (animator != null) {
        animator.SetInteger(animatorTimeParameter, CurrentTimeParams().timeAnimatorValue);
      }
    }
  }

  /// <summary>
  /// The geometry camera renders for one frame, then the effect camera is turned on for the next
  /// frame, after which the geometry camera is turned off again.
  /// </summary>
  public IEnumerator CaptureCamera(bool timeShiftEnabled = true) {
    if (!timeShiftEnabled && timeShiftFX != null) {
      timeShiftFX.enabled = true;
    }

    if (timeShiftCamera != null) {
      timeShiftCamera.gameObject.SetActive(true);
    }

    //To render the terrarian
    yield return new WaitForEndOfFrame();

    if (timeShiftFXCamera != null) {
      timeShiftFXCamera.enabled = true;
    }

    //To render the post effect
    yield return new WaitForEndOfFrame();

    if (timeShiftCamera != null) {
      timeShiftCamera.gameObject.SetActive(false);
    }

    yield return null;
  }

  void Refresh() {
    if (timeShiftFX != null && timeShiftFX.currentMaterial != null) {
      // The effect is moved to the TransparentFX layer, and its horizontal texture scale is set to
      // 1 or -1 to mirror it. The choice depends on whether the new period's underlying enum value
      // is lower than the old one's.
      timeShiftFX.gameObject.layer = LayerMask.NameToLayer("TransparentFX");

      if (currentTimePeriod < oldTimePeriod) {
        timeShiftFX.currentMaterial.SetTextureScale("_MainTex", new Vector2(1, 1));
      }
      else {
        timeShiftFX.currentMaterial.SetTextureScale("_MainTex", new Vector2(-1, 1));
      }

      timeShiftFX.enabled = true;
    }

    StartCoroutine(AnimateChangeTime());
  }

  void Update() {
    if (refresh) {
      // The flag is cleared before Refresh so that each raise starts exactly one transition.
      refresh = false;
      Refresh();
    }
  }
}
