/*
 * Fires one CameraShake with this component's settings each time it is enabled, optionally after a
 * delay counted on the Camera time channel. OnEnable arms either the delay or the trigger, and
 * Update fires the shake once CameraShake.Instance exists.
 */
using UnityEngine;

namespace Lornetro
{
	public class CameraShakeVFX : MonoBehaviour 
	{
		[Tooltip("Controls how large the shake will be in screen space")]
		public float amplitude = 0.1f;
		[Tooltip("Controls how long the shake will last for in seconds")]
		public float duration = 0.5f;
		[Tooltip("Delay the triggering of the camera shake by a number of seconds")]
		public float activationDelay;
		private float delayCount;
		private bool trigger;

		[Tooltip("Controls the relative amount of shake amplitude per axis as a percent between 0 and 1")]
		public Vector3 constraintPercent = new Vector3(1.0f, 1.0f, 1.0f);
		[Tooltip("Controls the force direction of the spring in screen space")]
		public Vector3 springDirection = Vector3.zero;
		[Tooltip("Controls the the spring's oscillating sine wave degree angle increment per frame")]
		public float springOscillationRate = 10.0f;

		void Awake()
		{
			// Unity also calls OnEnable after Awake, so the first enable arms twice with the same
			// values.
			OnEnable();
		}

		protected virtual void OnEnable()
		{
			if (activationDelay > 0.0f)
			{
				delayCount = activationDelay;
			}
			else
			{
				trigger = true;
			}
		}

		void Update()
		{
			if (CameraShake.Instance != null)
			{
				// The delay only counts down while a CameraShake instance exists.
				if (delayCount > 0.0f)
				{
					delayCount -= GARLETOR.TimeKeeper.Camera.deltaTime;
					if (delayCount <= 0.0f)
					{
						trigger = true;
					}
				}

				if (trigger)
				{
					if (amplitude > 0.0f && duration > 0.0f)
					{
						CameraShake.Instance.Activate(amplitude, duration, constraintPercent, springDirection, springOscillationRate);
            
					}
					else
					{
						GARLETORDebug.LogError("Lornetro CameraShakerVFX missing parameters or CameraController not located on camera object.");
					}
					// The trigger is cleared after one attempt either way, giving at most one
					// shake per enable.
					trigger = false;
				}
			}
		}
	}
}
