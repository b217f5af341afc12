/*
 * Slows or restores game speed by mapping a 0 to 1 warp value through an animation curve. The
 * result is written to Unity's Time.timeScale and to the GARLETOR.TimeKeeper clocks for VFX,
 * camera and gameplay. Setting timeScale stores the raw value and calls Apply, which also rescales
 * a full-screen particle effect. StartActivationVFX spawns that effect once and records the
 * emission rate ApplyScreenVFX scales, and Initialize must run before the swipe hint can be shown.
 */
using UnityEngine;
using System.Collections;

namespace Lornetro {
	[System.Serializable]
	public class SpecialActivationVFX {
		public AnimationCurve screenVFXCurve;
		public Transform screenVFXPrefab;
	}

	public class TimeWarp : MonoBehaviour {
		public AnimationCurve curve;
		public Transform swipeHintVFXPrefab;

		public Lornetro.SpecialActivationVFX activationVFX;

		private Transform screenVFX;
		private Transform swipeHintVFX;
		private float defaultEmitRate;


		[Range(0f, 1f)]
		public float triggerDragScreenPercent = 0.25f;
		
		[Range(0f, 1f)]
		public float triggerDragFullPercent = 0.75f;
		
		[Range(0f, 5f)]
		public float triggerTime = 1f;
		
		[Range(0f, 1f)]
		public float shakeAmount = 0.05f;
		
		[HideInInspector]
		public float minTime = 0.5f;
		
		public float shakeMax = 0.5f;
		
		/// <summary>
		/// The raw value is stored as given and clamped to 0 to 1 only when the curves evaluate it.
		/// </summary>
		public float timeScale {
			get { return _timeScale; }
			set {
				_timeScale = value;
				Apply();
			}
		}
		
		private float _timeScale = 1f;

		public void Awake () {
		}

		public void Initialize() {
			Transform parent = gameObject.GetComponent<Transform>().transform;
			swipeHintVFX = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(swipeHintVFXPrefab,parent);
			swipeHintVFX.gameObject.SetActive(false);
		}

		public void Apply() {
			float computedTimeScale = curve.Evaluate(Mathf.Clamp01(_timeScale));

			// A curve output of 0 freezes Time.timeScale, which also makes
			// AbstractInteraction.Update skip its timing.
			Time.timeScale = computedTimeScale;
			GARLETOR.TimeKeeper.VFX.timeScale = computedTimeScale;
			GARLETOR.TimeKeeper.Camera.timeScale = computedTimeScale;
			GARLETOR.TimeKeeper.Gameplay.timeScale = computedTimeScale;

			ApplyScreenVFX ();
		}

		public void ApplyScreenVFX () {
			float computedTimeScale = activationVFX.screenVFXCurve.Evaluate(Mathf.Clamp01(_timeScale));
			if (screenVFX != null) {
				ParticleSystem[] particles = screenVFX.GetComponentsInChildren<ParticleSystem>();

				foreach (ParticleSystem particle in particles) {
					ParticleSystem.EmissionModule emit = particle.emission;
					// At curve output 1 emission stops, and at 0 it runs at the recorded default;
					// for example, 0.25 with a default of 40 gives 30 per second.
					emit.rateOverTime = (1f - computedTimeScale) * defaultEmitRate;
				}
			}
		}

		public void ShowSwipeHint() {
			if(swipeHintVFX != null) {
				swipeHintVFX.gameObject.SetActive(true);
			}
		}
		
		public void HideSwipeHint(bool bImmediate = false) {
			if (swipeHintVFX != null && swipeHintVFX.gameObject.activeSelf) {
				// The delayed branch uses WaitForSeconds, so its one second is scaled game time
				// and stretches while the warp is active.
				StartCoroutine(DisableSwipeHintAfterTime(bImmediate));
			}
		}

		public void StartActivationVFX() {
			if (screenVFX == null) {
				Transform parent = GetComponentInParent<GameplayScreen>().transform;
				screenVFX = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(activationVFX.screenVFXPrefab,parent);

				// Only the first child particle system's constant rate is recorded, yet
				// ApplyScreenVFX applies it to every child system.
				defaultEmitRate = screenVFX.GetComponentInChildren<ParticleSystem>().emission.rateOverTime.constant;
			} else {
				screenVFX.gameObject.SetActive(true);
			}
		}
		
		public void EndActivationVFX() {
			if(screenVFX.gameObject.activeSelf) {
				screenVFX.gameObject.SetActive(false);
			}
		}
		
		IEnumerator DisableSwipeHintAfterTime(bool bImmediate) {
			if (bImmediate) {
				if (swipeHintVFX.gameObject.activeSelf) {
					swipeHintVFX.gameObject.SetActive(false);
				}
			} else {
				yield return new WaitForSeconds(1.0f);
				
				if (swipeHintVFX.gameObject.activeSelf) {
					swipeHintVFX.gameObject.SetActive(false);
				}
			}
		}
	}
}
