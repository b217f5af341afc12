using GARLETOR.DebugConsole;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// The debug console: its device (windows, open and close) and its cheats; no broadcast is ever sent.
	public class DebugConsoleTests
	{
		static UICamera MakeScreenCamera()
		{
			GameObject cameraGo = new GameObject("UICamera");
			cameraGo.transform.SetParent(ScreenManager.Instance.transform, false);
			return cameraGo.AddComponent<UICamera>();
		}

		[Fact]
		public void OpenConsoleTakesInputFromTheScreensAndGivesItBackWhenClosed()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			GARLETORDebugConsoleDevice.ResetStaticVariables();
			UICamera screenCamera = MakeScreenCamera();

			GameObject consoleGo = new GameObject("DebugConsole");
			Camera consoleCamera = consoleGo.AddComponent<Camera>();
			BlackDebugConsoleDevice console = consoleGo.AddComponent<BlackDebugConsoleDevice>();
			FrameLoop.RunFrames(1);

			Assert.True(console.IsOpen);
			Assert.False(screenCamera.enabled);
			console.Close(0);
			Assert.False(console.IsOpen);
			Assert.True(screenCamera.enabled);
			Assert.Equal(Color.black, consoleCamera.backgroundColor);
			Assert.Empty(FrameLoop.Exceptions);
		}

		[Fact]
		public void ReleaseBuildsHandlerTurnsTheConsoleOffAndRemovesIt()
		{
			FrameLoop.Reset();
			BlackDebugConsoleHandler.ResetStaticVariables();
			GameObject consoleGo = new GameObject("DebugConsole");
			consoleGo.SetActive(false);
			consoleGo.AddComponent<Camera>();
			BlackDebugConsoleDevice console = consoleGo.AddComponent<BlackDebugConsoleDevice>();
			consoleGo.AddComponent<BlackDebugConsoleHandler>();
			consoleGo.SetActive(true);
			FrameLoop.RunFrames(1);

			Assert.Same(console, BlackDebugConsoleHandler.blackDebugConsole);
			Assert.False(console.enabled);
			Assert.True(consoleGo == null);
		}

		[Fact]
		public void AutoplayCheatWithoutABattleFlipsTheSavedDefaultAndItsLabel()
		{
			bool before = AutoplayManager.IsAutoplayOnByDefault();
			try
			{
				ServiceLocator.Unregister<AutoplayManager>();
				DebugWindowGameplay gameplay = new DebugWindowGameplay(new Rect(0, 0, 1280, 720));
				DebugConsoleActionStateButton autoplay = (DebugConsoleActionStateButton)gameplay.cheatContainer.Get(13);
				Assert.Equal(before ? 1 : 0, autoplay.State);

				autoplay.Press();
				Assert.Equal(!before, AutoplayManager.IsAutoplayOnByDefault());
				Assert.Equal(before ? 0 : 1, autoplay.State);
			}
			finally
			{
				AutoplayManager.SaveAutoplaySettings(before);
			}
		}
	}
}
