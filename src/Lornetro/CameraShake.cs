/*
 * Writes a decaying random shake plus an oscillating spring offset into the camera manager's
 * additive position each LateUpdate, timed by the Camera time channel. The Activate overloads set
 * amplitude, duration and a countdown. LateUpdate zeroes the offset, then builds the timed shake
 * while the countdown is positive and the channel is unpaused, and finally adds any continuous
 * shake on top. Awake registers the component as the static Instance, and OnDestroy clears it.
 */
using UnityEngine;

namespace Lornetro
{
	public class CameraShake : MonoBehaviour
	{
		public float durationDefault = 0.5f;
		public float durationCap = 2.0f;
		public float amplitudeDefault = 0.1f;
		public float amplitudeCap = 2.0f;
		[Tooltip("Controls the amplitude falloff over time")]
		public AnimationCurve amplitudeCurve = new AnimationCurve( new Keyframe(0.0f, 1.0f, 1.0f, 1.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f) );
		[Tooltip("Controls the relative amount of shake amplitude per axis as a percent between 0 and 1")]
		public Vector3 constraintPercent = new Vector3(1.0f, 1.0f, 1.0f);

		/// <summary>
		/// Capped length of the current shake; currentTime counts down from this value to zero.
		/// </summary>
		private float duration;
		private float amplitude;
		/// <summary>
		/// Applied every frame regardless of the timed shake, until Reset runs or the value is set
		/// back to 0.
		/// </summary>
		private float continuousAmplitude;
		private Vector3 spring = Vector3.zero;
		[Tooltip("Controls the force direction of the spring in screen space")]
		public Vector3 springDirection = Vector3.zero;
		[Tooltip("Controls the the spring's oscillating sine wave degree angle increment per frame")]
		public float springOscillationRate = 10.0f;
		[Tooltip("Controls the spring falloff over time")]
		public AnimationCurve springFalloffCurve = new AnimationCurve( new Keyframe(0.0f, 1.0f, 1.0f, 1.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f) );
		private float springAngle;
		private float currentTime;

		/// <summary>
		/// Inspector toggle: when set, the next LateUpdate fires a default shake and clears the
		/// flag.
		/// </summary>
		public bool test;

		public static CameraShake Instance { get; private set; }

		public static void ResetStaticVariables()
		{
			Instance = null;
		}


		void Awake()
		{
			// Whichever instance wakes last becomes the shared Instance.
			Instance = this;
		}

		void OnDestroy()
		{
			Instance = null;
		}

		public void SetSpring(Vector3 direction)
		{
			springDirection = direction;
		}

		public void Activate(float shakeAmount, float shakeDuration)
		{
			// Clearing the spring leaves only random shake, though springDirection still rebuilds
			// the spring after the first shaking frame.
			spring = Vector3.zero;
			springAngle = 0.0f;
			ActivateInternal(shakeAmount, shakeDuration);
		}

		public void Activate(float shakeAmount, float shakeDuration, Vector3 shakeConstraintPercent, Vector3 springDirection, float springOscillationRate)
		{
			constraintPercent = shakeConstraintPercent;
			this.springOscillationRate = springOscillationRate;
			this.springDirection = springDirection;
			// The spring starts at the full springDirection offset.
			spring = springDirection;
			springAngle = 0.0f;
			ActivateInternal(shakeAmount, shakeDuration);
		}

		private void ActivateInternal(float shakeAmount, float shakeDuration)
		{
			// Don't replace with a lower amplitude unless it has ran it's full duration
			float durationAmplitude = 0.0f;						
			// Works out the current shake's decayed amplitude. For example, amplitude 1, duration
			// 0.5 and currentTime 0.25 give progress 0.5, so the result is 1 × curve(0.5).
			if (currentTime > 0.0f && duration > 0.0f)
			{
				float lerp = 1.0f - (currentTime / duration);
				durationAmplitude = amplitude * amplitudeCurve.Evaluate(lerp);
			}

			// Shake amplitude
			if (shakeAmount > durationAmplitude)
			{
				// A stronger request replaces the running amplitude and is capped.
				amplitude = shakeAmount;
				if (amplitude > amplitudeCap)
				{
					amplitude = amplitudeCap;
				}
			}

			// Shake duration
			if (shakeDuration > currentTime)
			{
				// The countdown restarts only when the request is longer than the time remaining.
				// For example, with 0.3 s left, a 0.2 s request keeps the old timing even if its
				// amplitude was taken.
				duration = shakeDuration;
				if (duration > durationCap)
				{
					duration = durationCap;
				}
				currentTime = duration;
			}
		}		

		public void ActivateContinuous(float shakeAmount)
		{
			continuousAmplitude = shakeAmount;
		}

		public void Reset()
		{ 
			// Relies on CameraManager.Instance being present.
			CameraManager.Instance.additive.position = Vector3.zero;
			currentTime = 0.0f;
			amplitude = 0.0f;
			continuousAmplitude = 0.0f;
		}

		public void LateUpdate()
		{		
			if (CameraManager.Instance != null)
			{
                if (test)
                {
                    Activate(amplitudeDefault, durationDefault);
                    test = false;
                }

				// Zeroing each frame keeps offsets from accumulating, and leaves the camera
				// unshaken while the channel is paused, apart from the continuous shake.
				CameraManager.Instance.additive.position = Vector3.zero;

				if (currentTime > 0.0f && !GARLETOR.TimeKeeper.Camera.IsPaused())		
				{
					Vector3 shakePosition = UnityEngine.Random.insideUnitSphere * amplitude;
					shakePosition.x *= constraintPercent.x;
					shakePosition.y *= constraintPercent.y;
					shakePosition.z *= constraintPercent.z;

					// Progress from 0 to 1 through the shake.
					float lerp = 1.0f - (currentTime / duration);
					float falloffPercent = amplitudeCurve.Evaluate(lerp);
					shakePosition *= falloffPercent;

					float springFalloff = springFalloffCurve.Evaluate(lerp);
					// The falloff scales only this frame's spring, because the spring is rebuilt
					// below.
					spring *= springFalloff;

					CameraManager.Instance.additive.position = spring + shakePosition;

					currentTime -= (GARLETOR.TimeKeeper.Camera.deltaTime);
					if (currentTime <= 0.0f)
					{
						// Reset zeroes the additive position, so the offset just written is
						// dropped on the final frame.
						Reset();
					}

					// Mathf.Cos takes radians. Adding springDirection × cos makes the spring swing
					// between zero and twice springDirection.
					springAngle += (springOscillationRate * GARLETOR.TimeKeeper.Camera.deltaTime);
					float springSin = Mathf.Cos(springAngle);
					spring = springDirection + new Vector3(springDirection.x * springSin, springDirection.y * springSin, springDirection.z * springSin);
				}

				// Continuous shake is added even while the Camera channel is paused.
				if (continuousAmplitude > 0.0f)
				{
					Vector3 shakePosition = UnityEngine.Random.insideUnitSphere * continuousAmplitude;
					shakePosition.x *= constraintPercent.x;
					shakePosition.y *= constraintPercent.y;
					shakePosition.z *= constraintPercent.z;

					CameraManager.Instance.additive.position += shakePosition;
				}
			}
		}
	}

}
