/*
 * Scales the directional light held by the active BlackShaderManager along an AnimationCurve,
 * after an optional delay, using the manager's stored base colour. The state, timer and play time
 * are static, so all instances share one timeline. Enabling a component while the state is not
 * Idle starts nothing new, and disabling any component in that case restores the base colour and
 * returns to Idle. ResetStaticVariables clears this shared state.
 */
using UnityEngine;
using GARLETOR;

namespace Lornetro
{
	public partial class DirectionalLightFX : MonoBehaviour
	{
		public float delayTime = 0;
		public float updateTime = 0;
		public AnimationCurve lightControl;
		private static float timer = 0;
		private static float playTime = 0;
		private ScenarioManager scenarioManager;

		public static void ResetStaticVariables()
		{
			timer = 0f;
			playTime = 0f;
			lightState = DirectionalLightFX.LightState.Idle;
		}

		ScenarioManager GetScenarioManager()
		{
			if (scenarioManager == null)
				if (GameplayServiceLocatorHelper.IsRegistered<ScenarioManager>())
				scenarioManager = GameplayServiceLocatorHelper.Get<ScenarioManager>();

			return scenarioManager;
		}

		/// <summary>
		/// Uses the scenario's active shader manager when a ScenarioManager is registered, and
		/// otherwise the first BlackShaderManager found in the scene.
		/// </summary>
		BlackShaderManager GetShaderManager()
		{
			BlackShaderManager sh = null;
			if (GetScenarioManager() == null)
				sh = GameObject.FindObjectOfType<BlackShaderManager>();
			else
				sh = scenarioManager.GetActiveShaderManager();

			return sh;
		}

		public void OnEnable()
		{
			if (lightState == DirectionalLightFX.LightState.Idle)
			{
				if (delayTime > 0)
					SetStateOnTimeout(DirectionalLightFX.LightState.Delay, delayTime);
				else
					SetStateOnTimeout(DirectionalLightFX.LightState.Playing, updateTime);
			}
		}

		public void OnDisable()
		{
			if (lightState != DirectionalLightFX.LightState.Idle)
			{
				BlackShaderManager sh = GetShaderManager();
				if (sh && sh.m_dirLight != null)
					sh.m_dirLight.GetComponent<Light>().color = sh.m_dirLightColor;

				lightState = DirectionalLightFX.LightState.Idle;
				timer = 0f;
			}
		}

		private void SetStateOnTimeout(DirectionalLightFX.LightState state, float stateTime)
		{
			// A state change takes effect only once the shared timer has run down to zero or
			// below. playTime keeps the new state's length so the curve can be positioned. For
			// example, delayTime 0.5 and updateTime 2 give Delay for 0.5 s, then Playing for 2 s,
			// then Idle.
			if (timer <= 0)
			{
				lightState = state;
				timer = stateTime;
				playTime = stateTime;
			}
		}

		private void SetLightColor(AnimationCurve lightControl)
		{
			if (lightControl != null && playTime>0)
			{
				BlackShaderManager sh = GetShaderManager();
				if (sh != null && sh.m_dirLight != null)
				{
					Color dirLightColor = sh.m_dirLightColor;
					// The curve position runs from 0 at the start of Playing to 1 as timer reaches
					// 0; with timer 0.5 of 2 it is 0.75. Clamping keeps the light at or below its
					// base colour.
					Color desiredColor = dirLightColor * Mathf.Clamp01(lightControl.Evaluate(1.0f - (timer / playTime))); 
					sh.m_dirLight.GetComponent<Light>().color = desiredColor;
				}
			}
		}

		public void Update()
		{
			if (lightState != DirectionalLightFX.LightState.Idle)
			{
				// Counts down with the VFX time keeper's delta rather than Unity's Time.deltaTime.
				timer -= GARLETOR.TimeKeeper.VFX.deltaTime;

				switch (lightState)
				{
					case DirectionalLightFX.LightState.Delay:
						SetStateOnTimeout(DirectionalLightFX.LightState.Playing, updateTime);
						break;
					case DirectionalLightFX.LightState.Playing:
						SetLightColor(lightControl);
						// On the frame the timer passes zero, the colour is evaluated at 1 or
						// slightly beyond, and then the state goes Idle. The light keeps that last
						// colour.
						SetStateOnTimeout(DirectionalLightFX.LightState.Idle, 0f);
						break;
					default:
						break;
				}
			}
		}

	}
}
