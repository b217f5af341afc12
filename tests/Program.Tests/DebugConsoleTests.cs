using GARLETOR.DebugConsole;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// The debug console: its handler, its device (windows, open and close) and its cheats; no broadcast is ever sent.
	[Collection("FrameLoop")]
	public class DebugConsoleTests
	{
		// A logged-in game with the screens' event camera, the native helpers and the asset bundle cache the console shows.
		static UICamera StartGame()
		{
			SettingsTests.StartGame();
			GARLETORNativeHelpers.ResetStaticVariables();
			new GameObject("GARLETORNativeHelpers").AddComponent<GARLETORNativeHelpers>();
			JalleMex.AssetBundleManager.Instance.Initialize(new[] { "http://127.0.0.1/bundles" });
			GameObject cameraGo = new GameObject("UICamera");
			cameraGo.transform.SetParent(ScreenManager.Instance.transform, false);
			return cameraGo.AddComponent<UICamera>();
		}

		// A finger lifted from the middle of a label the console drew last frame.
		static void TapLabel(string text)
		{
			Rect area = GUI.Drawn.Find(label => label.Value == text).Key;
			Input.Touch(new Touch { position = new Vector2(area.center.x, Screen.height - area.center.y), phase = TouchPhase.Ended });
			FrameLoop.RunFrames(2);
		}

		// Four fingers on the screen, half a second after the last time (the handler waits that long between two).
		static void FourFingers()
		{
			FrameLoop.RunFrames(16);
			Input.Touch(new Touch(), new Touch(), new Touch(), new Touch());
			FrameLoop.RunFrames(2);
		}

		[Fact]
		public void ReleaseBuildRemovesTheConsoleAndDevelopmentBuildOpensItWithFourFingersForItsCheats()
		{
			bool before = AutoplayManager.IsAutoplayOnByDefault();
			try
			{
				foreach (bool development in new[] { false, true })
				{
					UICamera screenCamera = StartGame();
					BlackDebugConsoleHandler.ResetStaticVariables();
					GARLETORDebugConsoleDevice.ResetStaticVariables();
					Debug.isDebugBuild = development;
					GameObject consoleGo = new GameObject("DebugConsole");
					consoleGo.SetActive(false);
					Camera consoleCamera = consoleGo.AddComponent<Camera>();
					consoleGo.AddComponent<BlackDebugConsoleHandler>();
					BlackDebugConsoleDevice console = consoleGo.AddComponent<BlackDebugConsoleDevice>();
					consoleGo.SetActive(true);
					FrameLoop.RunFrames(1);
					Assert.Same(console, BlackDebugConsoleHandler.blackDebugConsole);
					Assert.False(console.enabled);
					Assert.Equal(development, consoleGo != null);

					// Open, it takes the input from the screens.
					FourFingers();
					Assert.Equal(!development, screenCamera.enabled);
					if (!development)
						continue;

					// Without a battle, the autoplay cheat flips the saved default and its label.
					ServiceLocator.Unregister<AutoplayManager>();
					TapLabel("Gameplay");
					TapLabel(before ? "Autoplay: On" : "Autoplay: Off");
					Assert.Equal(!before, AutoplayManager.IsAutoplayOnByDefault());
					Assert.Contains(GUI.Drawn, label => label.Value == (before ? "Autoplay: Off" : "Autoplay: On"));

					FourFingers();
					Assert.True(screenCamera.enabled);
					Assert.Equal(Color.black, consoleCamera.backgroundColor);
					Assert.Empty(FrameLoop.Exceptions);
				}
			}
			finally
			{
				Debug.isDebugBuild = false;
				AutoplayManager.SaveAutoplaySettings(before);
			}
		}
	}
}
