/*
 * Exercises the challenge clients and ChallengesManager against a server the test controls,
 * reached through OnlineSession or StandInGame. Each test seeds the server's challenges and brings
 * them to the client, either by ending a match or through the start call. It then marks challenges
 * for reward collection and runs CollectRewards until its callback fires or the error popup
 * appears. FrameLoop and ScreenManager statics are reset first because the manager, the screens
 * and the recorded exceptions are shared between tests. Results are read from the client's open,
 * completed and rewarded dictionaries, the server's recorded requests and item totals taken before
 * and after collection.
 */
using System.Collections.Generic;
using blackcomb.client.services.achievementChallenge;
using blackcomb.client.services.asyncpvp;
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.client.services.dailyChallenges;
using blackcomb.common.services.missionChallenge;
using blackcomb.client.services;
using blackcomb.client.services.match;
using blackcomb.client.services.missionChallenge;
using online.common.services;
using blackcomb.common.services;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using Lornetro;
using PathologicalGames;
using TalviNia.Tags;
using online.client.cache;
using System.Linq;
using UnityEngine;
using online.common.services.matches;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class ChallengeTests
	{
		// The game's data where the clients and the challenges screen read it, and the start call's answer.
		static BlackcombStartResponse Started(StandInGame game)
		{
			// One chained assignment gives GameLoader, the match client and the inventory client
			// the server's own SimDataManager, so challenge and mission definitions resolve
			// against the same data on both sides.
			GameLoader.DataManager = game.Client.MatchClient.SimDataManager = game.Client.InventoryClient.SimDataManager = game.Server.Data;
			NotificationService.ResetStaticVariables();
			// GetUninitializedObject makes a SettingsService without running any constructor;
			// NotificationService is reset first so Initialize works on a fresh singleton.
			Singleton<NotificationService>.Instance.Initialize((SettingsService)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SettingsService)));
			// The start call is run to completion and its whole response is returned; callers pick
			// out the challenge, item, player, quest and team-deck parts they need.
			return StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
		}

		/// <summary>
		/// Ends one async PVP match; the assertions after each call show the client's challenge
		/// dictionaries filled from the server's Challenges, so this is how those tests deliver
		/// challenge state.
		/// </summary>
		static void EndAMatch(OnlineSession session)
		{
			session.Client.APVPClient.SimDataManager = new Lornetro.SimDataManager();
			// The matchId from this start response is passed to EndMatch so the server pairs the
			// end with this start; 2001 is the defender in both calls.
			long matchId = OnlineSession.Run(session.Client.APVPClient.StartMatch(2001, new blackcomb.common.services.players.BlackcombPartyDTO(), null)).matchDto.matchId;
			// A win with an empty command log, no killed characters and no used skills.
			OnlineSession.Run(session.Client.APVPClient.EndMatch(new APVPMatchEndParameters
			{
				defenderUserID = 2001,
				matchId = matchId,
				matchOutcome = MatchOutcome.Win,
				commandLogData = new byte[0],
				killedCharacterDefIds = new List<long>(),
				usedSkills = new Dictionary<string, string>()
			}));
		}

		[Fact]
		public void CompletedAchievementIsClaimedThenCollectedOnTheServer()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				// Achievement 11 is OPEN and 12 is COMPLETED; each reward JSON names an itemDefId
				// and a quantity.
				session.Server.Player.Challenges = new FetchChallengeResponse
				{
					AchievementChallenges = new[]
					{
						new AchievementChallengeDto { Id = 11, Status = AchievementStatus.OPEN, Progress = "1", Rewards = "[{\"itemDefId\":500,\"quantity\":1}]" },
						new AchievementChallengeDto { Id = 12, Status = AchievementStatus.COMPLETED, Progress = "5", Rewards = "[{\"itemDefId\":500,\"quantity\":2}]" }
					}
				};
				EndAMatch(session);
				AchievementChallengeClient achievements = session.Client.ChallengesClient.AchievementsClient;
				Assert.Equal(new long[] { 11 }, achievements.OpenAchievements.Keys);
				Assert.Equal(new long[] { 12 }, achievements.CompletedAchievements.Keys);

				// Both ids are marked, but only the completed one moves: 11 stays open, while 12
				// leaves CompletedAchievements and enters RewardedAchievements.
				achievements.MarkQuestForRewardCollection(11);
				achievements.MarkQuestForRewardCollection(12);
				Assert.Equal(new long[] { 11 }, achievements.OpenAchievements.Keys);
				Assert.Empty(achievements.CompletedAchievements);
				Assert.Equal(new long[] { 12 }, achievements.RewardedAchievements.Keys);

				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				// RunFramesUntil reports whether the condition became true; asserting it makes a
				// callback that never fires fail the test instead of passing silently.
				Assert.True(OnlineSession.RunFramesUntil(() => done));

				Assert.Contains("POST /blackcomb-backend-service/blackcombChallenge/collectRewards", session.Server.Requests);
				Assert.Empty(achievements.RewardedAchievements);
				// GenericPopupOne is the error popup the refused-claim test waits for; its absence
				// here means the success path was taken.
				Assert.False(ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
				Assert.Empty(FrameLoop.Exceptions);
			}
		}

		// The client sends again the daily challenges it holds rewarded with each claim; those pay nothing again, the new one once.
		[Fact]
		public void AClaimAfterAnEarlierOnePaysOnlyTheNewlyClaimedChallenge()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				session.Server.Player.Challenges = new FetchChallengeResponse
				{
					DailyChallenges = new[]
					{
						new DailyChallengeDto { Id = 1, Status = ChallengeStatus.REWARDED, Progress = "3", Rewards = "[{\"itemDefId\":3002,\"quantity\":100}]" },
						new DailyChallengeDto { Id = 2, Status = ChallengeStatus.COMPLETED, Progress = "1", Rewards = "[{\"itemDefId\":3002,\"quantity\":7}]" }
					}
				};
				EndAMatch(session);
				DailyChallengesClient daily = session.Client.ChallengesClient.DailyChallengesClient;
				// Challenge 1 reaches the client already REWARDED, so it sits in
				// RewardedChallenges before any claim is made.
				Assert.Equal(new long[] { 1 }, daily.RewardedChallenges.Keys);
				// Gold total summed over every server instance of item 3002 before the claim.
				int gold = session.Server.Player.Items.Where(i => i.itemDef_id == 3002).Sum(i => i.quantity);

				// Only challenge 2 is marked, yet the client also sends challenge 1, which it
				// holds as rewarded.
				daily.MarkQuestForRewardCollection(2);
				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				Assert.True(OnlineSession.RunFramesUntil(() => done));

				// Worked number: challenge 1 would pay 100 and challenge 2 pays 7, but only
				// challenge 2 is paid, so the total is gold + 7 and not gold + 107.
				Assert.Equal(gold + 7, session.Server.Player.Items.Where(i => i.itemDef_id == 3002).Sum(i => i.quantity));
				// Index 1 of the array is challenge Id 2, now REWARDED on the server.
				Assert.Equal(ChallengeStatus.REWARDED, session.Server.Player.Challenges.DailyChallenges[1].Status);
				Assert.False(ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
				Assert.Empty(FrameLoop.Exceptions);
			}
		}

		// A claim the server no longer holds completed (the day's challenges it keeps changed since the client fetched them)
		// is answered with a failure: its error popup and the failure event, neither the success event nor the transition.
		[Fact]
		public void AClaimTheServerRefusesEndsInItsErrorPopupAndFailureNotSuccess()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				session.Server.Player.Challenges = new FetchChallengeResponse
				{
					DailyChallenges = new[] { new DailyChallengeDto { Id = 2, Status = ChallengeStatus.COMPLETED, Progress = "1", Rewards = "[{\"itemDefId\":3002,\"quantity\":7}]" } }
				};
				EndAMatch(session);
				// The mark is made while the server still holds challenge 2 as COMPLETED;
				// replacing the server's challenges with an empty response afterwards makes the
				// claim refer to something the server no longer has.
				session.Client.ChallengesClient.DailyChallengesClient.MarkQuestForRewardCollection(2);
				session.Server.Player.Challenges = new FetchChallengeResponse();
				List<string> events = new List<string>();
				ChallengesManager challenges = Singleton<ChallengesManager>.Instance;
				// Each handler appends its name, so the final list shows which callbacks ran and
				// in what order.
				challenges.onCollectRewardSuccess += () => events.Add("success");
				challenges.onCollectRewardFailure += () => events.Add("failure");

				challenges.CollectRewards(() => events.Add("transition"));
				// Frames run until the error popup is on top; waiting for the transition callback
				// instead would never end, because it is not expected to fire.
				Assert.True(OnlineSession.RunFramesUntil(() => ScreenManager.Instance.GetTopScreen() is GenericPopupOne));

				Assert.Equal(new[] { "failure" }, events);
				Assert.Empty(FrameLoop.Exceptions);
			}
		}

		// The achievements tab shown again (the challenges screen resets its panels each time it opens) puts its list
		// elements back in their pool and takes them out again: the grid and the pool hold each achievement once.
		[Fact]
		public void AchievementsShownAgainReuseTheirPooledListElements()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			using (StandInGame game = new StandInGame())
			{
				// The start response's challenges are loaded into the client before the panel is
				// built, so Setup has achievements to list.
				game.Client.ChallengesClient.UpdateChallengeData(Started(game).challengeResponse);
				// The pool and its prefab carry the names from DailyChallengesScreen's constants;
				// the prefab holds a ChallengeListElement.
				SpawnPool pool = new GameObject(DailyChallengesScreen.POOL).AddComponent<SpawnPool>();
				pool.CreatePrefabPool(new PrefabPool(new GameObject(DailyChallengesScreen.LIST_ELEMENT, typeof(ChallengeListElement)).transform));
				AchievementPanel panel = new GameObject("Achievement_Panel").AddComponent<AchievementPanel>();
				// The grid is a child of the panel, tagged "Grid" with RagTag, and the panel gets
				// a RagTagAssembler; the childCount check below shows Setup fills this grid.
				GameObject grid = new GameObject("Grid", typeof(UIGrid), typeof(UIScrollView));
				grid.transform.SetParent(panel.transform, false);
				RagTag.Add(grid, "Grid");
				panel.gameObject.AddComponent<RagTagAssembler>();

				panel.Setup(null, null);
				// The first count must be non-zero, otherwise the comparison after the second
				// Setup would prove nothing.
				int shown = grid.transform.childCount;
				Assert.NotEqual(0, shown);
				panel.Reset();
				panel.Setup(null, null);

				// Worked example: with 5 achievements, elements left spawned by Reset, or new ones
				// spawned by the second Setup, would give 10 in either count instead of (5, 5).
				Assert.Equal((shown, shown), (grid.transform.childCount, pool.Count));
				Assert.Empty(FrameLoop.Exceptions);
			}
		}

		// The server's missions as the start sends them; won battles advance them, and a completed one claimed from its list
		// element is paid as the challenges screen is left (ChallengesManager.CollectRewards).
		[Fact]
		public void WonBattlesCompleteTheServersMissionAndItsClaimIsPaidAsTheScreenIsLeft()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			using (StandInGame game = new StandInGame())
			{
				BlackcombStartResponse start = Started(game);
				game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				game.Client.PlayerClient.Update(start.player);
				game.Client.ChallengesClient.UpdateChallengeData(start.challengeResponse);
				// Clears quest entries cached on disk so the quest client starts only from this
				// start response.
				game.Client.QuestClient.DeleteCacheEntriesFromDisk();
				game.Client.QuestClient.Start(start.startQuestSystemResponse);
				MissionChallengeClient missions = game.Client.ChallengesClient.MissionChallengeClient;
				// Exactly one open mission is expected; its sim definition supplies the goal used
				// to size the loop.
				MissionChallengeDto mission = Assert.Single(missions.OpenChallenges.Values);
				SimMissionChallengesDefinition def = ChallengeHelpers.GetMissionChallengeSimDef(mission.Challenge);
				// The first campaign team deck from the start response is sent with every match
				// start.
				BlackcombUpdateTeamDecksRequest deck = new BlackcombUpdateTeamDecksRequest { gameplayMode = StandInServer.PlayerState.CampaignMode,
					updatedTeamDecks = new[] { start.teamDecksResponse.teamDecksByGameplayMode[StandInServer.PlayerState.CampaignMode][0] } };
				// One won match per unit of challengeGoal; for example, a goal of "3" runs three
				// start/end pairs.
				for (int won = 0; won < int.Parse(def.challengeGoal); won++)
				{
					BlackcombMatchStartResponse started = StandInGame.Run(game.Client.MatchClient.StartMatch(SimDataDefinition.questBaseValue + 1, new BlackcombPartyDTO(), null, deck));
					StandInGame.Run(game.Client.MatchClient.EndMatch(new MatchEndParameters { userId = game.Server.Player.UserId, matchId = started.matchDto.matchId,
						matchOutcome = MatchOutcome.Win, commandLogData = new byte[0], battleReport = new SimBattleReport(), stats = new Stat[0], trooperUserIds = new string[0] }));
				}
				// With the goal reached, the mission has left OpenChallenges.
				Assert.Empty(missions.OpenChallenges);
				ChallengeListElement element = new GameObject("mission").AddComponent<ChallengeListElement>();
				element.viewModel = new MissionChallengeViewModel(def);
				Assert.True(element.viewModel.IsComplete);
				ChallengeItem reward = Assert.Single(element.viewModel.Rewards);
				long before = game.Server.Player.Items.Where(i => i.itemDef_id == reward.itemDefId).Sum(i => i.quantity);

				// Claiming from the list element only marks the mission; the next assertion
				// confirms no collectRewards request is sent until CollectRewards runs.
				element.OnClaimClick();
				Assert.DoesNotContain("POST /blackcomb-backend-service/blackcombChallenge/collectRewards", game.Server.Requests);
				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				StandInGame.RunUntil(() => done);

				Assert.Equal(MissionStatus.REWARDED, game.Server.Player.Challenges.MissionChallenges.Single().Status);
				// Both the server's items and the client's ItemTxClient must rise by the reward
				// quantity, so the client's cache is updated along with the server.
				Assert.Equal(before + reward.quantity, game.Server.Player.Items.Where(i => i.itemDef_id == reward.itemDefId).Sum(i => i.quantity));
				Assert.Equal(before + reward.quantity, game.Client.ItemTxClient.GetItemDefQuantity(reward.itemDefId));
				Assert.Empty(missions.RewardedChallenges);
				Assert.Empty(FrameLoop.Exceptions);
			}
		}
	}
}
