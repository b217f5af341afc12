using System.Collections;
using System.IO;
using JalleMex;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Tags;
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
		// A player back after the first tutorial lands on the home screen; its start-up popups (sacrifice open at the
		// server's level 3, the new player calendar) come first; then the home screen shows the player's level, xp (half way
		// to level 4 by the player rank data) and currencies as the server keeps them, and a locked feature's button
		// explains itself in a popup that closes.
		[Fact]
		public void HomeShowsThePlayersLevelXpAndCurrenciesAfterItsPopupsAndALockedFeatureExplainsItself()
		{
			string data = StartRun.PlayerPastTheTutorial();
			File.WriteAllText(Path.Combine(data, "server.json"), "{\"Player\":{\"Level\":3,\"Experience\":350}}");
			string log = StartRun.Play(data, "wait 4;tap Button;wait 2;show;tap claimBtn;wait 4;tap Ok_Btn;wait 3;show;tap PVP_Btn;wait 1;show;tap Button;wait 1;show");
			StartRun.Shows(log, "[show] stack: HomeScreen > EventRewardCalendarScreen", "[show] stack: HomeScreen\n",
				"label LevelName_Lbl: 3", "slider LevelProgress: 0.5", "label premiumLabel: 50", "label staminaLabel: 30/34",
				"[show] stack: HomeScreen > GenericPopupOne", "The arena opens at level 5.", "[show] stack: HomeScreen\n");
		}

		// The home screen's one-time popups (sacrifice open at the server's level 3; the dungeons' and Brave New World's
		// unlock screens once quest 3 is won) show once: the next start goes straight to the new player calendar.
		[Fact]
		public void UnlockPopupsShowOnceAndNotAtTheNextReturnHome()
		{
			string data = StartRun.PlayerPastTheTutorial();
			File.WriteAllText(Path.Combine(data, "server.json"), "{\"Player\":{\"Level\":3},\"Quests\":[{\"id\":1,\"questDefId\":90000003,\"questDefVersion\":1,\"changeNumber\":1,\"playsCounter\":1,\"successCounter\":1}]}");
			string log = StartRun.Play(data, "wait 4;show;tap Button;wait 2;show;tap Close_Btn;wait 2;show;tap Close_Btn;wait 2;show");
			StartRun.Shows(log, "Sacrifice is open!", "[show] stack: HomeScreen > LOLUnlockScreen", "[show] stack: HomeScreen > BNWUnlockScreen",
				"[show] stack: HomeScreen > EventRewardCalendarScreen");
			StartRun.Shows(StartRun.Play(data, "wait 4;show"), "[start] > show\n[show] stack: HomeScreen > EventRewardCalendarScreen");
		}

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
		// The game's reset lets the airlocks go; an icon asked for after that (the power-up's material) loads the sprite prefab again.
		[Fact]
		public void SpriteIconAskedForAfterTheAirlocksAreDisposedLoadsAgain()
		{
			FrameLoop.Reset();
			BlackLoadingAirLocks.ResetStaticVariables();
			UnityEngine.StandIn.Assets.Register(ConfigurationConstants.SPRITE_PREFAB_PATH, () => UnityEngine.StandIn.Assets.NewPrefab("SpritePrefab"));
			Assert.NotNull(BlackLoadingAirLocks.Instance.GetSpriteGameObject("icon", "Textures/"));

			BlackLoadingAirLocks.Instance.DisposeAirLocks();

			Assert.NotNull(BlackLoadingAirLocks.Instance.GetSpriteGameObject("icon", "Textures/"));
		}
			static UILabel Tagged(GameObject screen, string tag)
		{
			GameObject go = new GameObject(tag);
			go.transform.SetParent(screen.transform, false);
			RagTag.Add(go, tag);
			return go.AddComponent<UILabel>();
		}

		// A popup as its prefab would be: title and text labels under the screen object.
		static UILabel MakePopup<T>(out UILabel text) where T : UIScreen
		{
			GameObject screen = new GameObject(typeof(T).Name);
			screen.transform.SetParent(ScreenManager.Instance.transform, false);
			UILabel title = Tagged(screen, "TitleLabel");
			text = Tagged(screen, "DescLabel");
			screen.AddComponent<T>();
			return title;
		}

		[Fact]
		public void HomeButtonsOfFeaturesNotSwitchedOnExplainWhyInAPopup()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			LeanplumManager.ResetStaticVariables();
			UILabel text;
			UILabel title = MakePopup<GenericPopupOne>(out text);
			UILabel friendsText;
			UILabel friendsTitle = MakePopup<GenericPopupThree>(out friendsText);
			GameObject homeGo = new GameObject("HomeScreen");
			homeGo.SetActive(false);
			homeGo.transform.SetParent(ScreenManager.Instance.transform, false);
			HomeScreen home = homeGo.AddComponent<HomeScreen>();

			home.OnDungeons();
			Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen());
			Assert.Equal(LocManager.Instance.GetLocString(StringKeys.DUNGEONS_LOCKED), title.text);
			Assert.Equal(LocManager.Instance.GetLocString(StringKeys.DUNGEONS_LOCKED_TEXT), text.text);
			ScreenManager.Instance.PopScreen();

			home.OnFriendsClick();
			Assert.IsType<GenericPopupThree>(ScreenManager.Instance.GetTopScreen());
			Assert.Equal(LocManager.Instance.GetLocString(StringKeys.WANNA_START_ADVENTURE_WITH_FRICENDS_1), friendsTitle.text);
			Assert.Equal(LocManager.Instance.GetLocString(StringKeys.WANNA_START_ADVENTURE_WITH_FRICENDS_2), friendsText.text);
		}
		// The operators' maintenance switch is on as the app starts: GameLoader's Leanplum step puts up the maintenance popup.
		[Fact]
		public void MaintenanceModeOnAtStartShowsTheMaintenancePopup()
		{
			SettingsTests.StartGame();
			LeanplumManager.ResetStaticVariables();
			Singleton<LeanplumManager>.Register(new GameObject("leanplum").AddComponent<LeanplumManager>());
			Singleton<LeanplumManager>.Instance.AddVariable(AnalyticsConstants.MAINTENANCE_MODE_KEY, "true", null);
			ServiceLocator.Register<BlackcombTutorialManager>(new GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>());
			UILabel text;
			MakePopup<GenericPopupThree>(out text);
			GameObject loader = new GameObject("GameLoader");
			loader.SetActive(false);

			IEnumerator step = loader.AddComponent<GameLoader>().StartAndWaitForLeanPlum("1234");
			while (step.MoveNext())
			{
			}

			Assert.NotNull(ScreenManager.Instance.GetScreenOverlay<GenericPopupThree>());
			Assert.Equal(LocManager.Instance.GetLocString(DisplayedErrorCodes.DEC.GLOAD13), text.text);
		}
			// The home screen's start-up popups for a player with nothing waiting for them (no daily reward, gifts,
		// rewards or rating due): the presentation is over at once and the home screen can be used.
		[Fact]
		public void HomePopupsWithNothingPendingLetTheHomeScreenBeUsedAtOnce()
		{
			PlayerPrefs.DeleteAll();
			SettingsTests.StartGame();
			// What GameLoader and the start set up before the home screen.
			typeof(GameLoader).GetProperty("DebugPopupHelper").SetValue(null, new DebugPopupHelper());
			Lornetro.SimDataManager data = StandInServer.ServerData.Load();
			GameLoader.DataManager = data;
			BlackcombOnlineManager.Instance.Client.InventoryClient.SimDataManager = data;
			BlackcombOnlineManager.Instance.Client.QuestClient.Start(new blackcomb.common.services.quest.StartBlackcombQuestClientResponse());
			BlackcombOnlineManager.Instance.Client.PlayerClient.Update(new blackcomb.common.services.players.BlackcombPlayerDTO { progress = "" });
			BlackcombTutorialManager tutorials = new GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>();
			ServiceLocator.Register<BlackcombTutorialManager>(tutorials);
			tutorials.LoadTutorialProgress(data);
			ServiceLocator.Register<BlackcombDailyRewardsManager>(tutorials.DailyRewardsManager = new BlackcombDailyRewardsManager());
			SpecialOffersManager.Instance.InitializeCache();
			PopUpManager popups = new GameObject("PopUpManager").AddComponent<PopUpManager>();

			popups.SetUp();

			Assert.True(popups.PresentationComplete);
			Assert.Empty(popups.screens);
			Assert.Empty(ScreenManager.Instance.GetScreenStack());
		}

		// A world map plays its intro while its camera's animator is in the intro's state, and not in its other states.
		[Fact]
		public void WorldMapPlaysItsIntroWhileItsCameraIsInTheIntroState()
		{
			FrameLoop.Reset();
			GameObject map = new GameObject("world_1");
			GameObject camera = new GameObject("MapCamera");
			camera.transform.SetParent(map.transform, false);
			camera.AddComponent<Camera>();
			camera.AddComponent<MapCamera>();
			RuntimeAnimatorController states = new AnimatorOverrideController { stateTag = "Intro" };
			camera.AddComponent<Animator>().runtimeAnimatorController = states;
			MapController controller = map.AddComponent<MapController>();

			Assert.True(controller.IsPlayingIntro);
			states.stateTag = "Idle";
			Assert.False(controller.IsPlayingIntro);
			Object.DestroyImmediate(map);
		}
	}
}
