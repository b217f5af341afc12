/*
 * Follows a language change picked on the settings screen through the scene reload it causes and
 * the loader's mini-localisation step. It then checks that keys missing from the French file fall
 * back to English, and that a new install takes its language from the device.
 */
using System.Collections;
using online.common.services.photon;
using TalviNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	[Collection("FrameLoop")]
	public class LocalisationTests
	{
		/// <summary>
		/// Most lines split key and text with a tab. The welcome line uses '=' and an escaped \n,
		/// which GetLocString returns as a real line break.
		/// </summary>
		const string English =
			"# strings of the front end\n" +
			"language.EN\tEnglish\n" +
			"language.FR\tFrench\n" +
			"screen.settings.facebookconnectedid\tPlayer ID: {id}\n" +
			"screen.home.welcome=Welcome back,\\nCommander\n";

		/// <summary>
		/// The French file has no Player ID key, so the substitution checked later must come from
		/// the English file loaded just before it.
		/// </summary>
		const string French =
			"language.EN\tAnglais\n" +
			"language.FR\tFrançais\n";

		static TextAsset Asset(string name, string text)
		{
			return new TextAsset(text) { name = name };
		}

		// GameLoader's boot step for the strings, on a loader that is not started.
		static void RunMiniLocStep()
		{
			GameObject go = new GameObject("GameLoader");
			go.SetActive(false);
			// The coroutine is run to its end by calling MoveNext in a loop, without the frame
			// loop.
			IEnumerator step = go.AddComponent<GameLoader>().InitializeMiniLoc();
			while (step.MoveNext())
			{
			}
		}

		[Fact]
		public void LanguagePickedInSettingsRestartsTheGameInThatLanguageWithEnglishForTheGaps()
		{
			SettingsTests.StartGame();
			LocManager.Instance.ProcessLocFileOnLoad("mini_localization_english", Asset("mini_localization_english", English));
			new GameObject(AuthenticatePhotonClientResponse.StopAllConnections("", 9887)).AddComponent<DordaLia.DordaLiaReset>();
			SettingsTests.Screen screen = SettingsTests.MakeSettingsScreen();
			ScreenManager.Instance.PushScreen<BlockingScreen>();
			ScreenManager.Instance.PushScreen<SettingsScreen>();
			FrameLoop.RunFrames(2);
			Assert.Equal("Player ID: 1234", screen.playerId.text);
			Assert.Equal("English", screen.language.value);
			Assert.Equal("Welcome back,\nCommander", LocManager.Instance.GetLocString("screen.home.welcome"));

			int loads = 0;
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loads++;
			// Counting scene loads shows that picking French reloads exactly once within the
			// 120-frame limit.
			SceneManager.sceneLoaded += onLoaded;
			try
			{
				screen.language.value = "French";
				FrameLoop.RunUntil(() => loads > 0, 120);
			}
			finally
			{
				SceneManager.sceneLoaded -= onLoaded;
			}
			Assert.Empty(FrameLoop.Exceptions);
			Assert.Equal(1, loads);
			// The restart drops the LocManager singleton but keeps the user id in PlayerPrefs, so
			// the next Instance is built by RunMiniLocStep.
			Assert.False(LocManager.Exists);
			Assert.Equal("1234", PlayerPrefs.GetString("GameAccountManager.userId"));

			RunMiniLocStep();
			Assert.True(LocManager.Instance.isReady());
			Assert.Equal(LanguageCode.FR, LocManager.Instance.currentLanguageCode);

			LocManager.Instance.ProcessLocFileOnLoad("mini_localization_english", Asset("mini_localization_english", English));
			LocManager.Instance.ProcessLocFileOnLoad("localization_french", Asset("localization_french", French));
			Assert.Equal("Français", LocManager.Instance.GetLocString("language.FR"));
			Assert.Equal("Player ID: 77", LocManager.Instance.GetSubstitutedLocString("screen.settings.facebookconnectedid", new string[] { "id" }, new object[] { 77 }, true));
			// An unknown key returns the key itself.
			Assert.Equal("screen.unknown", LocManager.Instance.GetLocString("screen.unknown"));

			// A new install takes the device's language where a file exists for it, else English.
			PlayerPrefs.DeleteAll();
			// Only German gets a file, so a German device picks DE and a Japanese device falls
			// back to EN.
			UnityEngine.StandIn.Assets.Register("localization_german", () => Asset("localization_german", "language.FR\tFranzösisch\n"));
			foreach (SystemLanguage device in new[] { SystemLanguage.German, SystemLanguage.Japanese })
			{
				Application.systemLanguage = device;
				// PlayerPrefs are cleared and LocManager is reset on each pass, so the language is
				// chosen again from the device setting alone.
				LocManager.ResetStaticVariables();
				RunMiniLocStep();
				Assert.Equal(device == SystemLanguage.German ? LanguageCode.DE : LanguageCode.EN, LocManager.Instance.currentLanguageCode);
				Assert.Equal(device == SystemLanguage.German ? "Französisch" : "Français", LocManager.Instance.GetLocString("language.FR"));
			}
			// The device language is set back to English for the tests that run after this one.
			Application.systemLanguage = SystemLanguage.English;
		}
	}
}
