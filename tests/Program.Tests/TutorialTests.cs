using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.players;
using BTree;
using JalleMex;
using Lornetro;
using online.client.bootstrap;
using online.client.cache;
using StandInServer;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	[Collection("FrameLoop")]
	public class TutorialTests
	{
		// Stand-ins for the first tutorial's tree: wait until the player has the trooper popup on top; or only its step
		// that plays the first quest, which a player without characters can't.
		const string WaitForScreenXml =
			"<Graph><Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"SequenceNode\" />" +
			"<Node Id=\"1\" Type=\"TutorialWaitForScreenNode\"><Field Name=\"screenName\" Value=\"EmptyTrooperViewPopup\" /></Node>" +
			"<Connection ParentId=\"0\" ChildId=\"1\" />" +
			"</Data></Graph>";
		const string PlayQuestXml =
			"<Graph><Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"TutorialPlayQuestNode\"><Field Name=\"questId\" Value=\"90000001\" /></Node>" +
			"</Data></Graph>";

		class TextLoader : BehaviourTreeLoader
		{
			readonly string xml;
			public TextLoader(string xml) { this.xml = xml; }
			public override void LoadTree(string path, Action<BehaviourTree> onLoaded)
			{
				Assert.Equal("Data/CSV_AssetBundle/tut_intro", path);
				onLoaded(Decode(xml));
			}
		}

		// The player's session and the tutorial manager on the shipped data, set up as GameLoader does it; the tree
		// comes from the given loader.
		static BlackcombTutorialManager Launch(string savedProgress, BehaviourTreeLoader loader = null)
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			ServiceLocator.Clear();
			BlackcombTutorialManager.ResetStaticVariables();
			BehaviourTreeCollection.ResetStaticVariables();
			BlackcombOnlineManager.ResetStaticVariables();
			BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>()).Initialize();
			BlackcombOnlineManager.Instance.Client.PlayerClient.Update(new BlackcombPlayerDTO { progress = savedProgress, canCollectDailyRewards = true });
			ServiceLocator.Register<BlackcombInputManager>(new BlackcombInputManager());

			BlackcombTutorialManager tutorials = new GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>();
			ServiceLocator.Register<BlackcombTutorialManager>(tutorials);
			tutorials.DailyRewardsManager = new BlackcombDailyRewardsManager();
			tutorials.Initialize(ServerData.Load());
			if (loader != null)
			{
				BehaviourTreeCollection.Instance.SetTreeLoader(loader);
			}
			return tutorials;
		}

		static void MakeTrooperPopup()
		{
			GameObject screen = new GameObject("EmptyTrooperViewPopup");
			screen.transform.SetParent(ScreenManager.Instance.transform, false);
			GameObject header = new GameObject("Header");
			header.transform.SetParent(screen.transform, false);
			header.AddComponent<UILabel>();
			RagTag.Add(header, "Header_Label");
			screen.AddComponent<EmptyTrooperViewPopup>();
		}

		// A new player's tap on Start_Btn plays the intro movie, then the first tutorial as its shipped tree has it: its
		// dialog asks for a tap, and the tap starts its quest with the new player's team at the server; the player's taps
		// and touches win its battle, whose results (the server's drop) lead home; a restart does not repeat the tutorial.
		[Fact]
		public void NewPlayerGoesFromStartThroughTheIntroMovieAndTheTutorialsBattleToHome()
		{
			string data = StartRun.NewData();
			string log = StartRun.Play(data, "tap Start_Btn;wait 4;show;tap blocker;wait 15;show;tap BasicAttack_Btn;wait 0.5;touch;wait 4;" +
				"tap BasicAttack_Btn;wait 0.5;touch;wait 20;show;tap Progress_Btn;wait 3;tap Proceed_Btn;wait 3;show;tap Ok_Btn;wait 3;tap Home_Btn;wait 15;show");
			StartRun.Shows(log, "[start] landing screen ready", "Handheld.PlayFullScreenMovie: Tutorial01", "[show] stack: ScenePlayMovieScreen",
				"[show] TutorialScreen (overlay)", "label label: Tap anywhere to begin your first quest.", "> tap blocker",
				"POST /blackcomb-backend-service/blackcombMatchStart", "(3000): quantity 27", "TutorialPlayQuestNode - Have Result",
				"[show] stack: GameplayScreen", "button BasicAttack_Btn", "POST /blackcomb-backend-service/blackcombMatchEnd", "(110000001): quantity 4",
				"(3002): quantity 2120", "[show] stack: GameplayScreen > GameStarsScreen > GameRewardsScreen", "label coinsEarnedLabel: 120",
				"[show] LootResultScreenPopup", "[show] stack: HomeScreen", "label goldLabel: 2,120");
			log = StartRun.Play(data, "wait 5;show");
			StartRun.Shows(log, "[show] stack: HomeScreen");
			Assert.DoesNotContain("TutorialScreen", log);
		}

		[Fact]
		public void TutorialOfTheAppStateRunsItsTreeUntilDoneAndIsRecordedAsCompleted()
		{
			PlayerPrefs.DeleteAll();
			BlackcombTutorialManager tutorials = Launch("", new TextLoader(WaitForScreenXml));
			MakeTrooperPopup();
			ScreenManager.Instance.PushScreen<BlockingScreen>();
			Assert.False(tutorials.AreMandatoryTutorialsCompleted());

			tutorials.OnAppStateChange(AppStateName.TUTORIAL);
			FrameLoop.RunFrames(5);
			Assert.True(tutorials.IsTutorialActive);
			Assert.Equal(1, tutorials.ActiveTutorial.Data.Id);

			ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>();
			FrameLoop.RunUntil(() => tutorials.IsTutorialCompleted(1), 10);
			Assert.Empty(FrameLoop.Exceptions);
			Assert.True(tutorials.AreMandatoryTutorialsCompleted());
			Assert.Equal("1", BlackcombOnlineManager.Instance.Client.PlayerClient.Player.progress);
			Assert.Equal(new[] { 1 }, tutorials.GetUnsentCompletedTutorials(false));

			// Next launch: the server has not heard of it yet; the unsent id still counts, and no tutorial follows it.
			tutorials = Launch("");
			Assert.True(tutorials.AreMandatoryTutorialsCompleted());
			Assert.Equal(0, tutorials.Progress.uncompletedTutorialId);
		}

		[Fact]
		public void FailedTutorialIsNotRetriedUntilThePlayerComesBackToItsAppState()
		{
			PlayerPrefs.DeleteAll();
			BlackcombTutorialManager tutorials = Launch("", new TextLoader(PlayQuestXml));

			tutorials.OnAppStateChange(AppStateName.TUTORIAL);
			Assert.Equal(1, tutorials.ActiveTutorial.Data.Id);
			FrameLoop.RunFrames(3);
			Assert.Empty(FrameLoop.Exceptions);
			Assert.False(tutorials.IsTutorialActive);
			Assert.False(tutorials.IsTutorialCompleted(1));
			tutorials.OnTrigger(AppStateName.TUTORIAL);
			Assert.False(tutorials.IsTutorialActive);

			tutorials.OnAppStateChange("HOME");
			tutorials.OnAppStateChange(AppStateName.TUTORIAL);
			Assert.Equal(1, tutorials.ActiveTutorial.Data.Id);
		}

		// A highlight puts the tutorial's overlay above the panels of every other screen, also where a screen's panels
		// reach above those of a screen whose panels start higher.
		[Fact]
		public void HighlightPutsTheTutorialOverlayAboveEveryScreensPanels()
		{
			PlayerPrefs.DeleteAll();
			BlackcombTutorialManager tutorials = Launch("");
			foreach (int[] depths in new[] { new[] { 0, 50 }, new[] { 10, 20 }, new[] { 0 } })
			{
				GameObject screen = new GameObject("Screen");
				screen.transform.SetParent(ScreenManager.Instance.transform, false);
				foreach (int depth in depths)
				{
					GameObject panel = new GameObject("Panel");
					panel.transform.SetParent(screen.transform, false);
					panel.AddComponent<UIPanel>().depth = depth;
				}
				if (depths.Length == 1)
					tutorials.tutorialScreen = screen.AddComponent<TutorialScreen>();
				else
					screen.AddComponent<UIScreen>();
			}

			tutorials.HighlighObject(new GameObject("Target"), true, 0, 0, 0, false, true, true);
			Assert.Equal(60, tutorials.tutorialScreen.BasePanelDepth);
		}

		// A tree whose only node is of the type, with the fields (xml) the tree's file gives it.
		static BehaviourTree NodeTree(string type, string fields = "")
		{
			return BehaviourTreeLoader.Decode("<Graph><Data RootId=\"0\"><Node Id=\"0\" Type=\"" + type + "\">" + fields + "</Node></Data></Graph>");
		}

		static string Field(string name, object value)
		{
			return "<Field Name=\"" + name + "\" Value=\"" + value + "\" />";
		}

		// For a player whose bundles are not all in the cache yet, none downloading: the check whether bundles are
		// loading fails, and the check for errors completes. The automated saving node turns saving on as its isEnabled
		// says. The inventory screen node fails while no inventory screen is there.
		[Fact]
		public void TutorialNodesCheckBundlesTurnSavingOnAndFailWithoutTheInventoryScreen()
		{
			FrameLoop.Reset();
			ServiceLocator.Clear();
			AssetBundleManager.Destroy();
			List<string> names = (List<string>)typeof(AssetBundlePreloader).GetField("onboardingBundles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			AssetsDictionary.Create("<Manifest>" + string.Concat(names.Select(n => "<Bundle name=\"" + n + "\" sha1=\"" + n + "\" size=\"1000\"/>")) + "</Manifest>");
			try
			{
				AssetBundleManager.Instance.Initialize(new[] { "http://127.0.0.1:1/b" });
				Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, NodeTree("TutorialCheckAssetLoadingNode", Field("checkIfLoading", "true")).Tick());
				Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, NodeTree("TutorialCheckAssetLoadingNode", Field("checkIfError", "true")).Tick());
			}
			finally
			{
				AssetBundleManager.Destroy();
				AssetsDictionary.ResetStaticVariables();
			}

			Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, NodeTree("TutorialEnableAutomatedSavingNode").Tick());
			Type saving = typeof(TutorialEnableAutomatedSavingNode).Assembly.GetType("AutomatedSavingHandler");
			Type singleton = typeof(Singleton<>).MakeGenericType(saving);
			bool enabled = (bool)saving.GetProperty("IsEnabled").GetValue(singleton.GetProperty("Instance").GetValue(null));
			singleton.GetMethod("Destroy", Type.EmptyTypes).Invoke(null, null);
			Assert.True(enabled);

			Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, NodeTree("TutorialConfigureInventoryScreenNode").Tick());
		}

		// The achievement node ends its quest at the server with the player's input off; once the server has cleared the
		// quest, the node completes with the input given back.
		[Fact]
		public void AchievementNodeGivesThePlayersInputBackOnceTheServerClearsItsQuest()
		{
			const int quest = SimDataDefinition.questBaseValue + 1;
			using (StandInGame game = new StandInGame())
			{
				MatchTests.StartWithQuests(game);
				ServiceLocator.Clear();
				ServiceLocator.Register<BlackcombTutorialManager>(new GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>());
				BlackcombInputManager input = new BlackcombInputManager();
				ServiceLocator.Register<BlackcombInputManager>(input);
				BehaviourTree tree = NodeTree("TutorialCompleteAchievement", Field("achievementId", quest));
				try
				{
					Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
					Assert.False(input.IsEnabled);
					BehaviourTree.STATUS status = BehaviourTree.STATUS.STATE_RUNNING;
					StandInGame.RunUntil(() => (status = tree.Tick()) != BehaviourTree.STATUS.STATE_RUNNING);
					Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, status);
					Assert.True(game.Client.QuestClient.IsCleared(quest));
					Assert.True(input.IsEnabled);
					Assert.Empty(FrameLoop.Exceptions);
				}
				finally
				{
					ServiceLocator.Clear();
				}
			}
		}

		// In a battle, the VFX node spawns its package's effect at the battle's slot and puts the spawned effect on the
		// tree's blackboard for the nodes after it.
		[Fact]
		public void VfxNodePutsTheEffectItSpawnedOnTheBlackboard()
		{
			FrameLoop.Reset();
			ServiceLocator.Clear();
			Transform prefab = UnityEngine.StandIn.Assets.NewPrefab("Sparkle").transform;
			UnityEngine.StandIn.Assets.Register("FX/Tutorial/Sparkles", () =>
			{
				FXTutorialPackage package = ScriptableObject.CreateInstance<FXTutorialPackage>();
				package.effects = new List<VFXTutInfo> { new VFXTutInfo { prefab = prefab } };
				return package;
			});
			BlackLoadingAirLocks.ResetStaticVariables();
			BlackLoadingAirLocks.Instance.Initialize();
			BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();

			// The battle's sim, its slots as the slots container maps them, and the effects' pool.
			BlackUnitySim unitySim = new GameObject("BlackUnitySim").AddComponent<BlackUnitySim>();
			typeof(BlackUnitySim).GetProperty("SimManager").SetValue(unitySim, new OneOnOne(OneOnOne.GruntId).sim);
			ServiceLocator.Register<BlackUnitySim>(unitySim);
			VisualManager visuals = new GameObject("VisualManager").AddComponent<VisualManager>();
			SlotsContainer slots = visuals.slotsContainer = new GameObject("Slots").AddComponent<SlotsContainer>();
			slots.pveSlots = new GameObject("PveSlots");
			slots.dungeonSlots = new GameObject("DungeonSlots");
			slots.pvpSlots = new GameObject("PvpSlots");
			SlotDefinition forward = new GameObject("Forward").AddComponent<SlotDefinition>();
			forward.transform.SetParent(slots.pvpSlots.transform, false);
			slots.Initialize();
			ServiceLocator.Register<VisualManager>(visuals);
			ServiceLocator.Register<VFXManager>(new GameObject("VFXManager").AddComponent<VFXManager>());
			try
			{
				BehaviourTree tree = NodeTree("TutorialSpawnVFXPrefabNode", Field("TFXPackage", "Sparkles") + Field("slotPosition", "ForwardSlot"));
				Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, tree.Tick());
				GameObject spawned = tree.GetBlackboardValue<object>(new BlackboardKey("SpawnedVFXObject")) as GameObject;
				Assert.NotNull(spawned);
				Assert.NotSame(prefab.gameObject, spawned);
				Assert.Same(forward.transform, spawned.transform.parent);
			}
			finally
			{
				BlackLoadingAirLocks.ResetStaticVariables();
				ServiceLocator.Clear();
			}
		}
	}
}
