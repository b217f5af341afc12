/*
 * Plays particles and an optional effect, plays a sound and switches a piece of geometry once per
 * activation, after a delay measured from when GetNewState becomes true. Start sets the initial
 * geometry state, applies device particle optimization and looks up the VFX manager. Update times
 * the state and calls UpdateSpecifics once.
 */
using UnityEngine;

public class SpawnParticlesWithAudio : PlayParticlesFromAnimationState {
  [SerializeField]
  Transform vfxPrefab;
  [SerializeField]
  public bool parentToTransform = false;

  [SerializeField]
  bool playAudioOnly;
  [SerializeField]
  GameObject audioSourceObject;
  [SerializeField]
  [UnityEngine.Serialization.FormerlySerializedAsAttribute("disableGeometry")]
  GameObject toggleGeometry;
  [SerializeField]
  bool toggleEnable;
  [SerializeField]
  bool startUnToggled = true;

  VFXManager vfxManager;

  void Start() {
    SetInitialGeoState();

    Lornetro.Extensions.OptimizeParticles(
      Singleton<TalviNia.DeviceQualityManager>.Instance,
      this.gameObject,
      true
    );

    if (ServiceLocator.IsRegistered<VFXManager>()) {
      vfxManager = ServiceLocator.Get<VFXManager>();
    }
  }

  /// <summary>
  /// When startUnToggled is set, the geometry starts in the opposite of toggleEnable, so the later
  /// toggle visibly changes it.
  /// </summary>
  public void SetInitialGeoState() {
    if (null != toggleGeometry && startUnToggled) {
      if (toggleEnable) {
        toggleGeometry.SetActive(false);
      } else {
        toggleGeometry.SetActive(true);
      }
    }
  }

  void ToggleGeometryState() {
    if (null != toggleGeometry) {
      toggleGeometry.SetActive(toggleEnable);
    }
  }

  public override void Update() {
    // While the state holds, the elapsed time builds up, and the effects fire once when it passes
    // playDelay. For example, with a delay of 0.5, they fire on the first frame after half a
    // second. When the state drops, the timer and the fired flag reset so the next activation can
    // fire again.
    bool newState = GetNewState();
    if (newState) {
      timeInState += Time.deltaTime;
      if (timeInState > playDelay && !fired) {
        UpdateSpecifics();
        fired = true;
      }
    } else {
      timeInState = 0;
      fired = false;
    }
  }

  void UpdateSpecifics() {
    if (!playAudioOnly) {
      if (particles != null) {
        particles.Play();
      }

      // The manager is looked up again here in case it was registered after Start ran.
      if (vfxManager == null && ServiceLocator.IsRegistered<VFXManager>()) {
        vfxManager = ServiceLocator.Get<VFXManager>();
      }

      if (vfxManager != null && vfxPrefab != null) {
        vfxManager.SpawnVFX(vfxPrefab, gameObject.transform, parentToTransform);
      }
    }

    if (audioSourceObject != null && Singleton<AudioManager>.Exists) {
      Singleton<AudioManager>.Instance.PlaySound(audioSourceObject, transform);
    }

    // Runs even when playAudioOnly is set.
    ToggleGeometryState();
  }
}
