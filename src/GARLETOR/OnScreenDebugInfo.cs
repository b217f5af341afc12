using UnityEngine;

namespace GARLETOR
{
	/// <summary>
	/// Shows the frame rate in a corner of the screen while 'show' is on (toggled from the debug console).
	/// </summary>
	public class OnScreenDebugInfo : MonoBehaviour
	{
		public static bool show = false;

		float smoothedDeltaTime;

		private void Update()
		{
			smoothedDeltaTime += (Time.unscaledDeltaTime - smoothedDeltaTime) * 0.1f;
		}

		private void OnGUI()
		{
			if (show && smoothedDeltaTime > 0f)
			{
				GUI.Label(new Rect(10f, 10f, 200f, 30f), "FPS: " + Mathf.RoundToInt(1f / smoothedDeltaTime));
			}
		}
	}
}
