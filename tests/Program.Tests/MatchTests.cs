using System.Linq;
using blackcomb.client.services;
using blackcomb.client.services.match;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using Lornetro;
using UnityEngine;
using UnityEngine.StandIn;
using online.client.cache;
using online.client.services.itemtx;
using online.common.services;
using online.common.services.matches;
using Xunit;

namespace Program.Tests
{
	public class MatchTests
	{
		/// <summary>
		/// The quest every match and story test here plays: one past the quest id base.
		/// </summary>
		const int FirstQuest = SimDataDefinition.questBaseValue + 1;
		const int KillGrunt = 3;

		[Fact]
		public void WonMatchLandsTheQuestsDropTheKilledEnemiesLootAndAStarALostOneNothing()
		{
			using (StandInGame game = new StandInGame())
			{
				SimDataManager data = game.Server.Data;
				game.Client.InventoryClient.SimDataManager = data;
				BlackcombMatchClient match = game.Client.MatchClient;
				match.SimDataManager = data;
				// The start call's response carries the item transactions, player, quest state and
				// team decks that the following lines load into the client caches, in the same
				// order StartWithQuests uses.
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
				ItemTxClient items = game.Client.ItemTxClient;
				items.CacheItemTxData(start.startItemTxResponse);
				game.Client.PlayerClient.Update(start.player);
				game.Client.QuestClient.DeleteCacheEntriesFromDisk();
				game.Client.QuestClient.Start(start.startQuestSystemResponse);
				// The first campaign deck is sent back unchanged as the deck update of each match
				// start, and its e1 member is the one whose level is checked after the win.
				BlackcombTeamDeckDto team = start.teamDecksResponse.teamDecksByGameplayMode[StandInServer.PlayerState.CampaignMode][0];
				BlackcombUpdateTeamDecksRequest deck = new BlackcombUpdateTeamDecksRequest { gameplayMode = StandInServer.PlayerState.CampaignMode, updatedTeamDecks = new[] { team } };
				// Snapshots taken before any match, so the assertions below can measure what the
				// lost and won matches each changed.
				int gold = items.GetItemDefQuantity(ItemDefIds.GOLD), stamina = items.GetItemDefQuantity(ItemDefIds.STAMINA);
				// Plays one full match of FirstQuest with the given outcome: it starts the match,
				// checks that the start succeeded, and ends it with a report of one killed enemy
				// and a stat of 3 perfect hits, so both outcomes send identical battle data.
				BlackcombMatchEndResponse Play(MatchOutcome outcome)
				{
					BlackcombMatchStartResponse started = StandInGame.Run(match.StartMatch(FirstQuest, new BlackcombPartyDTO(), null, deck));
					Assert.Equal(BlackcombMatchStartResponse.Result.SUCCESS, started.result);
					SimBattleReport report = new SimBattleReport();
					report.AddKilledEnemy(1, KillGrunt, 1, SimDataDefinition.characterBaseValue + 6);
					return StandInGame.Run(match.EndMatch(new MatchEndParameters
					{
						userId = game.Server.Player.UserId, matchId = started.matchDto.matchId, matchOutcome = outcome, commandLogData = new byte[0], battleReport = report,
						stats = new[] { new Stat { name = SimObjectiveType.PerfectHits.ToString(), value = 3 } }, trooperUserIds = new string[0]
					}));
				}

				// A lost match still ends successfully, but it must neither add gold nor clear the
				// quest.
				Assert.Equal(BlackcombMatchEndResponse.Result.SUCCESS, Play(MatchOutcome.Lose).result);
				Assert.Equal(gold, items.GetItemDefQuantity(ItemDefIds.GOLD));
				Assert.False(game.Client.QuestClient.IsCleared(FirstQuest));

				BlackcombMatchEndResponse won = Play(MatchOutcome.Win);
				// The won match's loot must hold at least 100 gold and some player XP; the next
				// line checks that this exact gold landed in the client's item cache.
				Assert.True(won.lootOutput.Gold.Quantity >= 100 && won.lootOutput.PlayerXP.Quantity > 0);
				Assert.Equal(gold + won.lootOutput.Gold.Quantity, items.GetItemDefQuantity(ItemDefIds.GOLD));
				// The client's cached gold must equal the quantity stored on the server's player,
				// so both sides agree after the win.
				Assert.Equal(items.GetItemDefQuantity(ItemDefIds.GOLD), game.Server.Player.Items.Find(i => i.itemDef_id == ItemDefIds.GOLD).quantity);
				// Two matches were started, lost and won, and the expected drop of 6 is 3 stamina
				// for each start, so the lost match is charged as well.
				Assert.Equal(stamina - 2 * 3, items.GetItemDefQuantity(ItemDefIds.STAMINA));
				Assert.True(won.player.level > 1 || won.player.experience > 0);
				// The deck member's instance must now have a level meta value; "0" is only the
				// default used when the tag is missing, so it counts as unchanged.
				Assert.NotEqual("0", MetaHelper.ReadMetaValue(MetaHelper.GetMetaMap(items.GetItemInstanceByItemId(team.e1)), ExperienceMetaTags.LEVEL_META_CLAZZ, "0"));
				Assert.True(game.Client.QuestClient.IsCleared(FirstQuest));
				// Of the three star rewards, only the second is expected to unlock on this first
				// win.
				Assert.Equal(new[] { StarRewardState.Locked, StarRewardState.NewlyUnlocked, StarRewardState.Locked }, match.MatchEndInfo.StarRewards.ConvertAll(s => s.State));
				// Both the lost and the won match count as plays of the quest.
				Assert.Equal(2, game.Client.QuestClient.GetQuestProgress(FirstQuest).NumberOfPlays);
			}
		}

		// The first quest's objectives follow its battle as the game counts it: "win within 15 turns" and "3 perfect hits",
		// the latter not met as the battle begins, are both met by the hero's third perfect strike.
		[Fact]
		public void QuestObjectivesNotMetAsTheBattleBeginsAreMetAsItIsPlayed()
		{
			SettingsTests.StartGame();
			SimDataManager data = StandInServer.ServerData.Load();
			BlackcombOnlineManager.Instance.Client.InventoryClient.SimDataManager = data;
			BlackcombOnlineManager.Instance.Client.QuestClient.DeleteCacheEntriesFromDisk();
			BlackcombOnlineManager.Instance.Client.QuestClient.Start(new StartBlackcombQuestClientResponse());
			OneOnOne battle = new OneOnOne(OneOnOne.BossId);
			StatsManager stats = new StatsManager();
			// Sim events reach the stats manager through this handler, which is the only feed the
			// objective manager reads its states from.
			battle.sim.OnSimEvents += new SimEventHandler(new EventStatsHandler(stats)).OnSimEvents;
			SimObjectiveManager objectives = new SimObjectiveManager(stats);
			objectives.AddQuestObjectives(data, FirstQuest);

			// Objective index 1 is the perfect-hits one; it starts false because no hit has been
			// struck yet.
			Assert.False(objectives.GetObjectiveStates()[1]);
			// Plays the boss battle until the third perfect hit is counted, then the third
			// objective, which stays unmet, shows that the states are not simply all set true.
			battle.PlayOut(until: () => stats.GetStat(StatsManager.SimStatType.PerfectHits) == 3);
			Assert.Equal(new[] { true, true, false }, objectives.GetObjectiveStates());
		}

		// The game started at the server with its quests, as the start call leaves it, and its screens reset.
		internal static void StartWithQuests(StandInGame game)
		{
			// One chained assignment makes the loader, inventory client and match client all share
			// the server's data, so client and server read the same definitions.
			GameLoader.DataManager = game.Client.InventoryClient.SimDataManager = game.Client.MatchClient.SimDataManager = game.Server.Data;
			BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
			game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
			game.Client.PlayerClient.Update(start.player);
			game.Client.QuestClient.DeleteCacheEntriesFromDisk();
			game.Client.QuestClient.Start(start.startQuestSystemResponse);
			// Resets the screen stack and the notification client, so screens and popups left over
			// from an earlier test do not affect this game.
			ScreenManager.ResetStaticVariables();
			Singleton<NotificationService>.Instance._inGameNotifClient = game.Client.InGameNotificationsClient;
		}

		// A quest ended without a battle (as the story screen ends one) whose first call can't reach the server is sent
		// again, and lands once the server answers.
		[Fact]
		public void QuestEndedWithoutABattleIsSentAgainWhenTheServerCantBeReached()
		{
			using (StandInGame game = new StandInGame())
			{
				StartWithQuests(game);
				// Ending a story quest uses the tutorial manager as a registered service, so one
				// is registered here and removed in the finally block.
				ServiceLocator.Register<BlackcombTutorialManager>(new GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>());
				try
				{
					// Disposing the server before the call forces the first attempt to fail to
					// reach it.
					game.Server.Dispose();
					MatchClientManager manager = Singleton<MatchClientManager>.Instance;
					manager.EndStoryQuest(FirstQuest).Execute(120f);
					// Gives the first attempt time to fail before a server is listening again.
					System.Threading.Thread.Sleep(1000);
					// The replacement server takes the old port and the same player state, so the
					// resent call reaches a server that still knows the player and the quest.
					using (StandInServer.GameServer server = new StandInServer.GameServer(game.Server.Port) { Player = game.Server.Player })
					{
						server.Start();
						// Stops either when the quest end has landed or when an error popup
						// appears; the next assertion tells these two apart.
						StandInGame.RunUntil(() => !manager.WaitingForMatchEnd || ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
						Assert.False(manager.WaitingForMatchEnd);
						// Exactly one play is recorded, so the failed attempt followed by the
						// resend counted only once.
						Assert.Equal(1, game.Client.QuestClient.GetQuestProgress(FirstQuest).NumberOfPlays);
						Assert.Empty(FrameLoop.Exceptions);
					}
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
				}
			}
		}

		// The Hero alone, killed by missed attacks, revived for gems (spent once on the server), plays on: autoplayed, it
		// wins the battle, which reaches its results.
		[Fact]
		public void RevivedHeroPlaysOnAndTheBattleReachesItsResults()
		{
			// The script taps eight basic attacks, which the hero is expected to miss until it
			// dies, then shows the screen, revives, turns on autoplay and waits long enough for
			// the battle to finish.
			string log = StartRun.Play(StartRun.PlayerPastTheTutorial(), "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;tap world_1;wait 8;tap location_1;wait 3;" +
				"tap Enter_Btn;wait 3;tap Fox;tap Rabbit;wait 1;tap Battle_Btn;wait 20;" + string.Concat(Enumerable.Repeat("tap BasicAttack_Btn;wait 8;", 8)) +
				"show;tap Revive_Btn;wait 5;tap AutoPlay_Btn;wait 45;show");
			const string Revive = "[server] POST /blackcomb-backend-service/blackcombRevive";
			StartRun.Shows(log, "[show] stack: GameplayScreen > GameKilledScreen", "label premiumCurrencyLabel: 50", Revive, "(3003): quantity 45",
				"POST /blackcomb-backend-service/blackcombMatchEnd", "[show] stack: GameplayScreen > GameStarsScreen > GameRewardsScreen");
			// The revive request must appear exactly once in the log; a resend would make its
			// first and last positions differ.
			Assert.Equal(log.IndexOf(Revive), log.LastIndexOf(Revive));
		}

		// A touch on one of the loot drops on the battlefield collects that one alone.
		[Fact]
		public void TouchCollectsTheTouchedLootDropAlone()
		{
			FrameLoop.Reset();
			// A VFX manager is registered for the duration of the touch and removed in the finally
			// block, together with a frame loop reset.
			ServiceLocator.Register<VFXManager>(new GameObject("VFXManager").AddComponent<VFXManager>());
			try
			{
				LootDropItem[] drops = new LootDropItem[2];
				for (int i = 0; i < drops.Length; i++)
				{
					drops[i] = new GameObject("LootDrop").AddComponent<LootDropItem>();
					// Each drop gets a child switch object; whether that child is active is what
					// the assertions read as collected or not.
					drops[i].dropObjSwitch = new GameObject("Drop").AddComponent<ObjectStateBinder>();
					drops[i].dropObjSwitch.transform.SetParent(drops[i].transform, false);
				}
				// A single-finger touch picking only the first drop; the second must keep its
				// switch active.
				EasyTouch.RaiseEvent(EasyTouch.EvtType.On_TouchDown, new Gesture { touchCount = 1, pickObject = drops[0].gameObject });
				Assert.False(drops[0].dropObjSwitch.gameObject.activeSelf);
				Assert.True(drops[1].dropObjSwitch.gameObject.activeSelf);
			}
			finally
			{
				ServiceLocator.Unregister<VFXManager>();
				FrameLoop.Reset();
			}
		}

		// A tap interaction with no pause between its blocks plays on the frame clock to its end (its input time ends on a
		// frame) and says so; its hint's icon, under a scaled and moved panel, sits at its text's height.
		[Fact]
		public void TapInteractionWithoutPausesPlaysToItsEndAndItsHintsIconSitsBesideItsText()
		{
			FrameLoop.Reset();
			// The frame time is changed below and is restored from this value in the finally
			// block, so other tests keep the default clock.
			float frame = FrameLoop.FrameTime;
			GameObject screen = new GameObject("GameplayScreen"), animator = new GameObject("Animator");
			screen.SetActive(false);
			animator.SetActive(false);
			ServiceLocator.Register<GameplayScreen>(screen.AddComponent<GameplayScreen>());
			try
			{
				VisualPlayerAgent hero = new GameObject("Hero").AddComponent<VisualPlayerAgent>();
				// The animator is set through reflection on the hero's characterAnimator property
				// before the interaction is given the hero.
				typeof(VisualPlayerAgent).GetProperty("characterAnimator").SetValue(hero, animator.AddComponent<CharacterAnimator>());
				InteractionTapSuccessiveFixed tap = new GameObject("Tap").AddComponent<InteractionTapSuccessiveFixed>();
				tap.Agent = hero;
				tap.IsAutoResult = true;
				bool finished = false;
				tap.OnFinish = () => finished = true;
				InteractionDataTapSuccessiveFixed data = ScriptableObject.CreateInstance<InteractionDataTapSuccessiveFixed>();
				// With no anticipation, two input blocks of 0.25 s make 0.5 s of input, which on
				// 0.125 s frames ends exactly on frame 4; the six frames run leave room for the
				// finish callback after that.
				data.anticipationTimeLength = 0f;
				data.inputBlockLength = 0.25f;
				data.repetitionCount = 2;
				data.scoreTier = new InteractionScoreTierTap { good = 50f, perfect = 200f };
				tap.Init(data);
				tap.Begin();
				FrameLoop.FrameTime = 0.125f;
				FrameLoop.RunFrames(6);
				Assert.True(finished);
				Assert.Empty(FrameLoop.Exceptions);

				GameObject panel = new GameObject("Interactions_Hint");
				// The panel is scaled and moved so that world and local heights differ: the
				// label's world height is 2 + 0.5 × 40 = 22, while its local height is 40.
				panel.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				panel.transform.position = new Vector3(1f, 2f, 3f);
				InteractionHintInstance hint = panel.AddComponent<InteractionHintInstance>();
				hint.label = new GameObject("Text").AddComponent<UILabel>();
				hint.icon = new GameObject("Icon").AddComponent<UISprite>();
				hint.label.transform.SetParent(panel.transform, false);
				hint.icon.transform.SetParent(panel.transform, false);
				hint.label.transform.localPosition = new Vector3(0f, 40f, 0f);
				hint.Update();
				// The icon's local height must equal the label's local 40, so the icon is placed
				// in the panel's own space and not at the label's world height.
				Assert.Equal(40f, hint.icon.transform.localPosition.y);
				Assert.Equal(0f, hint.icon.transform.localPosition.z);
			}
			finally
			{
				FrameLoop.FrameTime = frame;
				ServiceLocator.Unregister<GameplayScreen>();
				FrameLoop.Reset();
			}
		}
	}
}
