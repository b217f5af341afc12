using System;
using System.IO;
using System.Reflection;
using blackcomb.client.services;
using blackcomb.common.services.quest;
using Lornetro;
using online.common;
using StandInServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class QuestTests
	{
		// The shipped story quests; their objectives: turns used, 3 perfect hits, 1 special move.
		const int Cleared = 90000001;
		const int Played = 90000002;
		const int Untouched = 90000003;

		static BlackcombQuestClient Quests(StandInGame game)
		{
			game.Client.InventoryClient.SimDataManager = ServerData.Load();
			Assert.NotNull(StandInGame.Run(game.Client.HealthcheckClient.CheckServerHealth(ClientType.Android, "1", game.Server.Player.UserId)));
			BlackcombQuestClient quests = game.Client.QuestClient;
			new online.client.cache.ClientCache(0L, game.Client.QuestCachePath, null).Clear();
			return quests;
		}

		static BlackcombQuestDTO Instance(long id, int questDefId, int changeNumber)
		{
			long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			return new BlackcombQuestDTO { id = id, questDefId = questDefId, questDefVersion = 1, changeNumber = changeNumber, playsCounter = 1, lastTimePlayed = now, firstTimePlayed = now };
		}

		// The globe's world leads to its map; the server's saved progress (the first quest cleared, one objective met)
		// opens the second location, with the quests the data gives it, their stamina and objectives; the third location
		// and the difficulties past the world's last quest are still locked and say so.
		[Fact]
		public void GlobeWorldLeadsToItsLocationsAndTheirQuestsOpenOrLockedAsThePlayersProgressSays()
		{
			string data = StartRun.PlayerPastTheTutorial();
			File.WriteAllText(Path.Combine(data, "server.json"), "{\"Quests\":[{\"id\":1,\"questDefId\":" + Cleared + ",\"questDefVersion\":1,\"changeNumber\":1,\"playsCounter\":1,\"successCounter\":1,\"objective1Met\":true}]}");
			string log = StartRun.Play(data, "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;tap world_1;wait 8;show;set Difficulty_Btn Medium;wait 1;show;tap Button;wait 1;" +
				"tap location_3;wait 2;show;tap Button;wait 1;tap location_2;wait 3;show");
			StartRun.Shows(log, "[show] stack: WorldScreen", "label Location_Label: The Meadow", "label Progress_Label: 1 / 12",
				"label TitleLabel: Difficulty locked", "[show] stack: WorldScreen > GenericPopupOne", "label TitleLabel: Location locked",
				"[show] stack: QuestScreen", "label Name_Lbl: Mushroom Hollow", "label Stamina_Lbl: 4", "button Enter_Btn\n", "Win within 15 turns");
		}

		// A quest's list element configured while the quest client has no progress for it (its quest system not started
		// yet) shows the quest, locked by its skulls.
		[Fact]
		public void QuestElementWithoutProgressShowsTheQuestLocked()
		{
			using (StandInGame game = new StandInGame())
			{
				GameLoader.DataManager = game.Server.Data;
				if (!ServiceLocator.IsRegistered<ModifierService>())
					ServiceLocator.Register<ModifierService>(new ModifierService());
				game.UsePrefabsOfTheStart();
				QuestListElement element = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("QuestListElement")).GetComponent<QuestListElement>();
				element.ScrollableList = new GameObject("scrollableList").AddComponent<QuestItemsScrollableList>();

				element.Data = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, 90000004);

				Assert.True(element.transform.Find("Level_Locked").gameObject.activeSelf);
			}
		}

		// A story's dialogue line, played by the story's cut scenes as their panel prefab is made, whose speaker stands on
		// the left (the data's word for it) shows the speaker in the left dialog box.
		[Fact]
		public void StoryLineSpokenFromTheLeftShowsTheLeftDialogBox()
		{
			using (StandInGame game = new StandInGame())
			{
				game.UsePrefabsOfTheStart();
				StoryScreen story = new GameObject("StoryScreen").AddComponent<StoryScreen>();
				SimDialogueDefinition line = new SimDialogueDefinition { speakerName = "Hero", locText = "Hello", speakerPosition = "left" };

				story.StartCoroutine(new CutSceneManager(new[] { line }).ProcessCutscene());
				FrameLoop.RunFrames(3);

				Assert.Empty(FrameLoop.Exceptions);
				StoryCutScenePanel panel = UnityEngine.Object.FindObjectOfType<StoryCutScenePanel>();
				Assert.True(panel.transform.Find("LeftDialogBox").gameObject.activeSelf);
				Assert.False(panel.transform.Find("RightDialogBox").gameObject.activeSelf);
			}
		}

		// The home screen after the start-up popups; the first quest from there, won on autoplay, up to the battle's actions screen.
		const string Home = "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;";
		const string FirstQuestWon = "tap world_1;wait 8;tap location_1;wait 3;tap Enter_Btn;wait 3;tap Battle_Btn;wait 20;" +
			"tap AutoPlay_Btn;wait 60;tap Progress_Btn;wait 3;tap Proceed_Btn;wait 3;tap Ok_Btn;wait 3;";

		// A session goes on after a battle: home, the inventory (seen before the battle too) with the server's characters,
		// the challenges screen and back home, then the globe's next quest, its team selection and its match.
		[Fact]
		public void AfterABattleTheInventoryTheChallengesAndASecondQuestOpen()
		{
			string log = StartRun.Play(StartRun.PlayerPastTheTutorial(), Home + "tap My_Eddie_Btn;wait 5;tap Back_Btn;wait 5;" + FirstQuestWon +
				"tap Home_Btn;wait 15;tap My_Eddie_Btn;wait 5;show;tap Back_Btn;wait 5;tap DailyChallenges_Btn;wait 5;tap Back_Btn;wait 5;show;" +
				"tap world_1;wait 8;tap location_2;wait 3;tap Enter_Btn;wait 5;show;tap Battle_Btn;wait 20;show");
			StartRun.Shows(log, "[show] stack: InventoryScreen", "label Name_Label: Hero", "label Name_Label: Rabbit", "label Name_Label: Fox",
				"[show] stack: HomeScreen\n", "[show] stack: TeamSelectionScreen", "button Battle_Btn", "POST /blackcomb-backend-service/blackcombMatchStart",
				"[show] stack: GameplayScreen");
		}

		// A quest won within its objectives earns their stars: the first quest won in fewer turns than its limit earns its
		// first star on the server, and the world counts it.
		[Fact]
		public void QuestWonWithinItsTurnsEarnsItsStarAndTheWorldCountsIt()
		{
			string log = StartRun.Play(StartRun.PlayerPastTheTutorial(), Home + FirstQuestWon + "tap Continue_Btn;wait 10;show");
			StartRun.Shows(log, "POST /blackcomb-backend-service/blackcombMatchEnd", "[show] stack: WorldScreen", "label Progress_Label: 1 / 12");
		}

		// The team selection's enemy side of the third quest: the boss, sorted first, keeps its marker though an enemy follows.
		[Fact]
		public void TheBossKeepsItsMarkerOnTheEnemySideOfTheTeamSelection()
		{
			FrameLoop.Reset();
			GameLoader.DataManager = ServerData.Load();
			GameObject screenObject = new GameObject("TeamSelectionScreen");
			screenObject.SetActive(false);
			TeamSelectionScreen screen = screenObject.AddComponent<TeamSelectionScreen>();
			GameObject marker = new GameObject("Boss_Marker");
			marker.SetActive(false);
			typeof(TeamSelectionScreen).GetField("bossMarker", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, marker);
			TeamPanel panel = new GameObject("EnemyTeamPanel").AddComponent<TeamPanel>();
			for (int i = 0; i < 3; i++)
				new GameObject("TeamSlot" + i).AddComponent<TeamSlot>().transform.SetParent(panel.transform, false);

			SimQuestDefinition quest = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, Untouched);
			TeamPanel.IModel enemies = (TeamPanel.IModel)Activator.CreateInstance(typeof(TeamPanel).Assembly.GetType("EnemyTeamPanelModel"), quest, screen);
			enemies.LoadCharactersData(panel);

			Assert.True(marker.activeSelf);
			Assert.Same(panel.TeamSlots[0].transform, marker.transform.parent);
		}

		// The results popup of tagged loot (rewards kept for the player, each output under its tag) shows each item of an
		// output in an element of its own.
		[Fact]
		public void TaggedLootResultsShowEachItemInItsOwnElement()
		{
			using (StandInGame game = new StandInGame())
			{
				game.Client.ItemTxClient.CacheItemTxData(StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new online.client.cache.DateTimeProvider() })).startItemTxResponse);
				GameLoader.DataManager = game.Server.Data;
				BlackLoadingAirLocks.Instance.Initialize();
				BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
				game.UsePrefabsOfTheStart();
				LootResultScreenPopup popup = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("LootResultScreenPopup")).GetComponent<LootResultScreenPopup>();
				blackcomb.common.services.loot.LootTableEvaluatorOutput loot = new blackcomb.common.services.loot.LootTableEvaluatorOutput();
				loot.Items.Add(new blackcomb.common.services.loot.LootTableEvaluatorOutput.Item { Type = SimLootType.Talisman, ReferenceID = 60000001, DefaultQuantity = 1 });
				loot.Items.Add(new blackcomb.common.services.loot.LootTableEvaluatorOutput.Item { Type = SimLootType.Talisman, ReferenceID = 60000002, DefaultQuantity = 1 });

				popup.InitializeScreen(new System.Collections.Generic.List<TaggedLootOutput> { new TaggedLootOutput { lootOutput = loot, descLoc = "NEW" } }, "screen_title_victory");

				GameObject[] elements = popup.GetComponentInChildren<UIArray>().elements;
				Assert.Equal(new long[] { 60000001, 60000002 }, Array.ConvertAll(elements, e => e.GetComponent<RewardListElement>().ItemView.GetModel().ItemDefId));
			}
		}

		[Fact]
		public void QuestProgressComesFromTheServerAndLaterStartsAddOnlyWhatChanged()
		{
			using (StandInGame game = new StandInGame())
			{
				BlackcombQuestDTO cleared = Instance(1, Cleared, 1);
				cleared.successCounter = 1;
				cleared.objective1Met = true;
				cleared.objective2Counter = 3;
				game.Server.Quests.Add(cleared);
				BlackcombQuestClient quests = Quests(game);

				Assert.NotNull(StandInGame.Run(quests.StartSystem()));
				Assert.True(quests.IsCleared(Cleared));
				Assert.False(quests.IsCleared(Played));
				bool first, second, third;
				quests.GetObjectives(Cleared, out first, out second, out third);
				Assert.True(first && second);
				Assert.False(third);
				Assert.False(quests.IsComplete(new[] { Cleared }));
				Assert.Equal(1, quests.SkullCount());

				BlackcombQuestDTO played = Instance(2, Played, 2);
				played.playsCounter = 3;
				game.Server.Quests.Add(played);
				cleared.objective3Counter = 1;
				cleared.changeNumber = 3;
				Assert.Equal(2, StandInGame.Run(quests.StartSystem()).questInstances.Length);
				quests.InvalidateCachedSkullCount();

				Assert.Equal(3, quests.NumberOfPlays(Played));
				Assert.False(quests.IsCleared(Played));
				Assert.True(quests.IsComplete(new[] { Cleared }));
				Assert.Equal(new[] { 1, 3, 0 }, Array.ConvertAll(new[] { Cleared, Played, Untouched }, id => quests.GetQuestProgress(id).NumberOfPlays));
				Assert.Empty(StandInGame.Run(quests.StartSystem()).questInstances);
				Assert.Equal(2, quests.QuestIntances.Length);
			}
		}

		// A quest that starts locked stays locked until its unlock script holds: the second quest, made to start locked,
		// opens (its skull icon too) only once the server says the first is cleared.
		[Fact]
		public void AQuestThatStartsLockedOpensOnlyWhenItsUnlockScriptHolds()
		{
			using (StandInGame game = new StandInGame())
			{
				BlackcombQuestClient quests = Quests(game);
				SimQuestDefinition second = (SimQuestDefinition)game.Client.InventoryClient.SimDataManager.GetTunableObjectOfType(SimDataTypes.Quest, Played);
				second.defaultState = SimLockState.Locked;
				Assert.NotNull(StandInGame.Run(quests.StartSystem()));
				Assert.False(second.IsUnlocked(quests));
				Assert.False(second.IsSkullUnlocked(quests, 0));

				BlackcombQuestDTO cleared = Instance(1, Cleared, 1);
				cleared.successCounter = 1;
				game.Server.Quests.Add(cleared);
				Assert.NotNull(StandInGame.Run(quests.StartSystem()));
				Assert.True(second.IsUnlocked(quests));
				Assert.True(second.IsSkullUnlocked(quests, 0));
			}
		}
	}
}
