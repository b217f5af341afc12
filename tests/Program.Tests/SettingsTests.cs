/*
 * Tests for the settings flow. StartGame resets the shared static services and stands up a
 * logged-in, fully loaded game. MakeSettingsScreen builds an inactive settings screen out of
 * children found by tag. The tests then push screens, step the frame loop and check what the game
 * has stored, what the mixer holds and what the scene does. Several tests read settings back
 * through a fresh SettingsService or a separate Start process, so the stored values count, not the
 * live objects.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using DordaLia;
using online.client.bootstrap;
using online.common.services.photon;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Utility;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// Every class in this collection changes the same static managers and frame loop, so xUnit
	/// runs them one after another.
	/// </summary>
	[Collection("FrameLoop")]
	public class SettingsTests
	{
		/// <summary>
		/// Gives the test an AsyncLoader component of its own to enqueue a step on.
		/// </summary>
		class Loader : AsyncLoader
		{
		}

		/// <summary>
		/// Ends at once, so the one enqueued step finishes and AsyncLoader.Complete can turn true.
		/// </summary>
		static IEnumerator NoStep()
		{
			yield break;
		}

		/// <summary>
		/// Makes a child of the screen carrying the tag and the component, so code that looks the
		/// tag up finds it under this screen.
		/// </summary>
		static T Tagged<T>(GameObject screen, string tag) where T : Component
		{
			GameObject go = new GameObject(tag);
			go.transform.SetParent(screen.transform, false);
			RagTag.Add(go, tag);
			return go.AddComponent<T>();
		}

		// A logged-in player whose loading has finished: the online manager, the audio manager with its
		// mixer, the strings and the settings service as GameLoader registers it.
		internal static AudioMixer StartGame()
		{
			// All static state goes back to empty first, so what an earlier test left behind
			// cannot leak into this one.
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			ServiceLocator.Clear();
			AsyncLoader.ResetStaticVariables();
			BlackcombOnlineManager.ResetStaticVariables();
			AudioManager.ResetStaticVariables();
			LocManager.ResetStaticVariables();
			PlayerPrefs.DeleteAll();
			// A stored user id makes the online manager start as a player who already has an
			// account.
			PlayerPrefs.SetString("GameAccountManager.userId", "1234");
			BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>()).Initialize();
			AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
			AudioMixer mixer = new AudioMixer();
			// Puts the test's mixer into the private field, so volume changes reach the mixer that
			// the caller gets back.
			typeof(AudioManager).GetField("masterMixer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(audio, mixer);
			LocManager.Instance.Initialize();
			ServiceLocator.Register<SettingsService>(new SettingsService(AudioManager.Instance, LocManager.Instance));
			new GameObject("loader").AddComponent<Loader>().Enqueue(NoStep(), 0);
			// Steps frames until loading reports complete, with 10 as the limit.
			FrameLoop.RunUntil(() => AsyncLoader.Complete, 10);
			return mixer;
		}

		internal class Screen
		{
			public UISlider sfx, music, push;
			public UIPopupList quality, language;
			public UILabel qualityLabel, languageLabel, playerId;
		}

		internal static Screen MakeSettingsScreen()
		{
			GameObject go = new GameObject("SettingsScreen");
			// The root stays inactive until ScreenManager pushes it. SettingsScreen is added last,
			// so every tagged child already exists when its setup runs on activation.
			go.SetActive(false);
			go.transform.SetParent(ScreenManager.Instance.transform, false);
			Screen screen = new Screen();
			screen.sfx = Tagged<UISlider>(go, "SFXSlider");
			screen.music = Tagged<UISlider>(go, "MusicSlider");
			screen.push = Tagged<UISlider>(go, "PushNotificationSlider");
			screen.quality = Tagged<UIPopupList>(go, "QualityList");
			screen.qualityLabel = Tagged<UILabel>(go, "QualityBtnLabel");
			screen.language = Tagged<UIPopupList>(go, "LanguageList");
			screen.languageLabel = Tagged<UILabel>(go, "LanguageBtnLabel");
			Tagged<UILabel>(go, "GameVersionLabel");
			screen.playerId = Tagged<UILabel>(go, "SettingsRoadhouseID");
			Tagged<UIButton>(go, "GPGS_Btn");
			Tagged<UISprite>(go, "GooglePlayBtnSpriteActive");
			Tagged<UITexture>(go, "GooglePlayAchievementBtnSpriteActive");
			go.AddComponent<SettingsScreen>();
			return screen;
		}

		[Fact]
		public void SettingsChosenOnTheScreenAreAppliedAndKeptWhenItCloses()
		{
			AudioMixer mixer = StartGame();
			Screen screen = MakeSettingsScreen();
			// With the BlockingScreen underneath, popping SettingsScreen leaves a screen on the
			// stack.
			ScreenManager.Instance.PushScreen<BlockingScreen>();
			ScreenManager.Instance.PushScreen<SettingsScreen>();
			FrameLoop.RunFrames(2);
			Assert.Empty(FrameLoop.Exceptions);

			// Defaults for a fresh profile: full SFX volume and Quality1.
			Assert.Equal(1f, screen.sfx.value);
			Assert.Equal(SettingsService.QUALITY.Quality1, screen.quality.data);

			// Moving the slider pushes the volume into the mixer straight away, before the screen
			// closes.
			screen.sfx.value = 0.25f;
			float sfx;
			mixer.GetFloat("SFXVolume", out sfx);
			Assert.Equal(-60f, sfx);

			screen.quality.value = LocManager.Instance.GetLocString("screen.settings.quality.Quality3");
			Assert.Equal(LocManager.Instance.GetLocString("screen.settings.quality.Quality3"), screen.qualityLabel.text);

			ScreenManager.Instance.PopScreen();
			Assert.Empty(FrameLoop.Exceptions);

			// A new service reads only what was stored, which shows that closing the screen saved
			// the choices. Values left untouched keep their defaults.
			SettingsService reloaded = new SettingsService(AudioManager.Instance, LocManager.Instance);
			Assert.Equal(0.25f, reloaded.SfxVol);
			Assert.Equal(1f, reloaded.MusicVol);
			Assert.Equal(SettingsService.QUALITY.Quality3, reloaded.Quality);
			Assert.Equal(LanguageCode.EN, reloaded.Language);
		}

		// The push-notification switch set off on the screen leaves the app's pause without a reminder, and the next launch off.
		[Fact]
		public void PushNotificationsSwitchedOffScheduleNoReminderWhenTheAppPauses()
		{
			StartGame();
			NotificationService.ResetStaticVariables();
			new GameObject("NotificationService").AddComponent<NotificationService>().Initialize(ServiceLocator.Get<SettingsService>());
			Screen screen = MakeSettingsScreen();
			ScreenManager.Instance.PushScreen<BlockingScreen>();
			ScreenManager.Instance.PushScreen<SettingsScreen>();
			FrameLoop.RunFrames(2);
			// A slider value of 0 switches push notifications off.
			screen.push.value = 0f;
			ScreenManager.Instance.PopScreen();

			// Simulates the app going to the background. Reminders would be scheduled at this
			// point.
			FrameLoop.Pause(true);
			Assert.Empty(FrameLoop.Exceptions);
			Assert.Empty(BlackcombOnlineManager.Instance.PlayerPrefs.LoadJSON<System.Collections.Generic.List<int>>("LatestPushedNotificationIds"));

			// A new service on a new SettingsService stands in for the next launch, so the switch
			// is read back from storage.
			NotificationService relaunched = new GameObject("NotificationService").AddComponent<NotificationService>();
			relaunched.Initialize(new SettingsService(AudioManager.Instance, LocManager.Instance));
			Assert.False(relaunched.LocalNotificationsEnabled);
		}
			[Fact]
		public void ResetGameForgetsTheDeviceAccountAndStartsTheFirstSceneAgain()
		{
			StartGame();
			// The reset object goes by a name the reset keeps (a hidden string, as the game computes it).
			new GameObject(AuthenticatePhotonClientResponse.StopAllConnections("", 9887)).AddComponent<DordaLiaReset>();
			// An object left over from play; the reset must destroy it. Unity's == null is true
			// for a destroyed object.
			GameObject leftOver = new GameObject("HomeScreen");
			int loads = 0;
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loads++;
			// Counts scene loads. The handler is removed in finally so that later tests do not add
			// to the count.
			SceneManager.sceneLoaded += onLoaded;
			try
			{
				// One frame lets the reset object start before the reset is asked for.
				FrameLoop.RunFrames(1);

				GameFlowHelpers.ResetGame();
				FrameLoop.RunUntil(() => loads > 0, 120);

				Assert.Empty(FrameLoop.Exceptions);
				Assert.Equal(1, loads);
				Assert.False(PlayerPrefs.HasKey("GameAccountManager.userId"));
				Assert.True(leftOver == null);
				Assert.False(ServiceLocator.IsRegistered<SettingsService>());
				Assert.False(AsyncLoader.Complete);
			}
			finally
			{
				SceneManager.sceneLoaded -= onLoaded;
			}
		}
			[Fact]
		public void RateAppPopupIsDueAWeekAfterTheFirstLaunchOrTheLastShowingOnceWorld6OpensAndNeverOnceDismissed()
		{
			StartGame();
			// Just after a first launch the popup is not due, either on the registered service or
			// on a new one.
			Assert.False(ServiceLocator.Get<SettingsService>().IsTimeToShowRatePopup);
			Assert.False(new SettingsService(AudioManager.Instance, LocManager.Instance).IsTimeToShowRatePopup);

			CultureInfo culture = new CultureInfo(TalviNia.Constants.CULTUREINFO);
			// A stored date eight days back is more than a week ago, so a service built on it
			// finds the popup due.
			PlayerPrefs.SetString("RATE_APP", DateTime.UtcNow.AddDays(-8).ToString(culture));
			SettingsService settings = new SettingsService(AudioManager.Instance, LocManager.Instance);
			Assert.True(settings.IsTimeToShowRatePopup);

			// Showing the popup moves the date on, so it is not due any more.
			settings.RatePopUpShown();
			Assert.False(settings.IsTimeToShowRatePopup);

			PlayerPrefs.SetString("RATE_APP", DateTime.UtcNow.AddDays(-8).ToString(culture));
			settings = new SettingsService(AudioManager.Instance, LocManager.Instance);
			// Dismissing it is stored, so even an old date does not make a later service find it
			// due.
			settings.DisableRatePopUp();
			Assert.False(new SettingsService(AudioManager.Instance, LocManager.Instance).IsTimeToShowRatePopup);

			// From the start: quest_3 cleared opens world 6, and the popup is due; rating opens the store and closes it.
			string data = StartRun.PlayerPastTheTutorial();
			System.IO.File.WriteAllText(System.IO.Path.Combine(data, "server.json"), "{\"Quests\":[{\"id\":1,\"questDefId\":90000003,\"questDefVersion\":1,\"changeNumber\":1,\"playsCounter\":1,\"successCounter\":1}]}");
			// Adds lines in the same tab-separated name, type, value form that
			// PlayerPastTheTutorial writes.
			System.IO.File.AppendAllText(System.IO.Path.Combine(data, "persistent", "PlayerPrefs.txt"), "RATE_APP\ts\t" + DateTime.UtcNow.AddDays(-8).ToString(culture) + "\nRATE_APP_SANITIZED\ti\t1\n");
			string log = StartRun.Play(data, "wait 5;tap Close_Btn;wait 3;tap Close_Btn;wait 3;tap claimBtn;wait 3;tap Ok_Btn;wait 3;show;tap Button2;wait 2;show");
			// Each expected line must come after the previous one in the log.
			StartRun.Shows(log, "[show] stack: HomeScreen > blackcomb_screen_rate_game", "label Button2Label: Rate now", "Application.OpenURL: market://", "[show] stack: HomeScreen\n");
		}

		// An arena fight paused when its out-of-time warning was due (so the warning is held back) is given up once it
		// plays on to the time for the auto-defeat.
		[Fact]
		public void ArenaFightPausedAtItsOutOfTimeWarningIsGivenUpAtTheAutoDefeatTime()
		{
			StartGame();
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			BlackUnitySim unitySim = new GameObject("BlackUnitySim").AddComponent<BlackUnitySim>();
			// Joins the sim and the command preprocessor by reflection, so commands from the
			// widget land in the battle's synchro.
			typeof(BlackUnitySim).GetProperty("SimManager").SetValue(unitySim, battle.sim);
			CommandPreprocessor commands = unitySim.gameObject.AddComponent<CommandPreprocessor>();
			commands.Initialize(unitySim, battle.synchro);
			typeof(BlackUnitySim).GetField("commandPreprocessor", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(unitySim, commands);
			BlackcombServiceLocator.Register<BlackUnitySim>(unitySim);
			Game.UI.TimeManager time = Singleton<Game.UI.TimeManager>.Instance;
			ServiceLocator.Register<Game.UI.TimeManager>(time);
			GameObject hud = new GameObject("SettingsWidget");
			// Stays inactive so the widget's own frame methods never run; the check is called
			// directly instead.
			hud.SetActive(false);
			SettingsWidget widget = hud.AddComponent<SettingsWidget>();
			// The check the battle's widget hands the sim, with the seconds the fight has lasted.
			MethodInfo checkForDefeat = typeof(SettingsWidget).GetMethod("CheckForDefeat", BindingFlags.Instance | BindingFlags.NonPublic);
			try
			{
				// Paused at the warning time, so the warning is held back rather than shown.
				time.Pause();
				checkForDefeat.Invoke(widget, new object[] { Lornetro.APVPVars.autoDefeatPopupThreshold });
				time.ResumeStandardTimeScale();
				// Calling again at the auto-defeat time, with time running, must queue a single
				// quit command.
				checkForDefeat.Invoke(widget, new object[] { Lornetro.APVPVars.autoDefeatThreshold });
				FrameLoop.RunFrames(2);

				Assert.Empty(FrameLoop.Exceptions);
				Assert.IsType<SimCommandQuitGame>(Assert.Single(battle.synchro.FetchCommands()));
			}
			finally
			{
				// Restores the time scale and clears the locator, so the pause and the
				// registrations do not carry over to other tests.
				time.ResumeStandardTimeScale();
				ServiceLocator.Clear();
			}
		}

		// An object kept from low quality hides where the device's quality level is at or below its level, and shows above it.
		[Fact]
		public void ObjectOffAtMinQualityHidesAtOrBelowItsLevel()
		{
			string current = QualitySettings.names[QualitySettings.GetQualityLevel()];
			// The current level has to hide the object, since it is at its own level. Level 0
			// shows it whenever the device runs above 0.
			foreach (string level in new[] { current, QualitySettings.names[0] })
			{
				GameObject effect = new GameObject("effect");
				effect.SetActive(false);
				effect.AddComponent<DisableOnMinQuality>().minQualityLevel = level;
				// Turning the object on runs the component's check.
				effect.SetActive(true);
				Assert.Equal(level != current, effect.activeSelf);
			}
		}
	}
}
