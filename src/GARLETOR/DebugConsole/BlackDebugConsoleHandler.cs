/*
 * A singleton that exists only in debug builds and toggles the BlackDebugConsoleDevice on the same
 * GameObject. The toggle fires when four or more fingers are on the screen, with a half-second
 * cooldown. While the console is enabled, the version text is drawn near the bottom right. Awake
 * caches and disables the console first, and in non-debug builds destroys the whole object.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
	public class BlackDebugConsoleHandler : Singleton<BlackDebugConsoleHandler>
	{
		public static BlackDebugConsoleDevice blackDebugConsole = null;

		private float touchWait;

		/// <summary>
		/// Clears both the singleton's static state and the cached console reference.
		/// </summary>
		public static void ResetStaticVariables()
		{
			Singleton<BlackDebugConsoleHandler>.SingletonResetStaticVariables();
			blackDebugConsole = null;
		}

		private void Awake()
		{
			blackDebugConsole = GetComponent<BlackDebugConsoleDevice>();
			if (blackDebugConsole != null)
			{
				blackDebugConsole.enabled = false;
			}
			if (!Debug.isDebugBuild)
			{
				Object.Destroy(base.gameObject);
			}
		}

		private void Update()
		{
			// Counts only touches still in contact, that is, any phase other than Ended or
			// Canceled.
			int activeTouches = 0;
			Touch[] touches = Input.touches;
			foreach (Touch touch in touches)
			{
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				{
					activeTouches++;
				}
			}
			// touchWait keeps falling every frame, so a toggle blocks the next one for 0.5 s.
			// Holding four fingers down therefore toggles about twice a second.
			if (activeTouches >= 4 && blackDebugConsole != null && touchWait <= 0f)
			{
				blackDebugConsole.enabled = !blackDebugConsole.enabled;
				if (!blackDebugConsole.enabled)
				{
					// Switching off also closes the console with id 0.
					blackDebugConsole.Close(0);
				}
				touchWait = 0.5f;
			}
			touchWait -= Time.deltaTime;
		}

		private void OnGUI()
		{
			if (blackDebugConsole != null && blackDebugConsole.enabled)
			{
				// The label covers the right third of the screen, starting 64 px above the bottom;
				// on a 1920x1080 screen that is x 1280, y 1016, width 640.
				GUI.Label(new Rect(Screen.width - Screen.width / 3, (float)Screen.height - 64f, Screen.width / 3, 128f), VersionLabel.GetVersionText());
			}
		}
	}
}
