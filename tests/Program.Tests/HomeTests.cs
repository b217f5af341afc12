using JalleMex;
using Lornetro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	[Collection("FrameLoop")]
	public class HomeTests
	{
		[Fact]
		public void SceneChangeShowsTheTargetScreenOnceTheLoadingScreenTimeIsOver()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			SceneTransitioner.ResetStaticVariables();
			GlobalVars.MinimumLoadingScreenTime = 500;
			// As GameLoader starts them.
			BlackLoadingAirLocks.Instance.Initialize();
			BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
			ScreenManager.Instance.PushScreen<BlockingScreen>();
			SceneTransitioner transitioner = new GameObject("SceneTransitioner").AddComponent<SceneTransitioner>();

			transitioner.LoadSceneDirect<EmptyTrooperViewPopup>("MainMenu");
			FrameLoop.RunFrames(5);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Empty(ScreenManager.Instance.GetScreenStack());
			FrameLoop.RunFrames(30);
			Assert.Empty(FrameLoop.Exceptions);
			Assert.IsType<EmptyTrooperViewPopup>(ScreenManager.Instance.GetTopScreen());
		}
	}
}
