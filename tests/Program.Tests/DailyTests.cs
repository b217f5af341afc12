/*
 * Tests the daily login reward and the daily challenge payout end to end. Each test opens a
 * StandInGame, resets the singletons it touches and drives the client services against the game's
 * server object. It then checks the server player's items and the client's cached quantities
 * against each other. The first test calls a start helper several times; each call passes its
 * response to the player, item-transaction and daily-rewards clients and then to the game's
 * manager, before the assertions read the cache. The second seeds the server's challenges, copies
 * them into the client, then marks and collects rewards.
 */
using System;
using System.Linq;
using blackcomb.client.services.dailyChallenges;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.tutorial;
using blackcomb.client.services;
using blackcomb.common.services;
using online.client.cache;
using online.client.services.dailyrewards;
using online.common.services.dailyrewards;
using online.common.services.itemtx;
using Lornetro;
using online.common.services.photon;
using TalviNia.Analytics;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class DailyTests
	{
		// The daily rewards as the login flow and the tutorials' end ask for them: nothing before the mandatory tutorials;
		// after them the day's first start lands the day's reward of the server's calendar, once.
		[Fact]
		public void AfterTheMandatoryTutorialsTheDaysRewardLandsOnceADay()
		{
			using (StandInGame game = new StandInGame())
			{
				// Static screen and analytics state is reset before Leanplum is initialised for
				// the server player's user id.
				ScreenManager.ResetStaticVariables();
				LeanplumManager.ResetStaticVariables();
				Singleton<LeanplumManager>.Instance.Initialize("app", "key", "1", LeanplumManager.LeanplumMode.Development, game.Server.Player.UserId, true);
				// Each service is unregistered before its replacement is registered, so the
				// locator holds only this test's instances; the finally block removes them again.
				ServiceLocator.Unregister<BlackcombTutorialManager>();
				ServiceLocator.Register(new GameObject("tutorial").AddComponent<BlackcombTutorialManager>());
				ServiceLocator.Unregister<BlackcombInputManager>();
				ServiceLocator.Register(new BlackcombInputManager());
				DailyRewardsCache cache = game.Client.DailyRewardsClient.cache;
				// The server saves its state to this file, so the server rebuilt further down can
				// reload the same player.
				game.Server.StateFile = System.IO.Path.GetTempFileName();
				Func<BlackcombStartResponse> start = () =>
				{
					BlackcombStartResponse resp = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
					game.Client.PlayerClient.Update(resp.player);
					game.Client.ItemTxClient.CacheItemTxData(resp.startItemTxResponse);
					game.Client.DailyRewardsClient.Start(resp.startDailyRewardsResponse);
					game.Manager.SetDailyRewardsResponse(resp.startDailyRewardsResponse);
					return resp;
				};
				try
				{
					// Before the mandatory tutorials, rewards report as available, but a try that
					// has finished waiting must still leave nothing collected.
					start();
					BlackcombDailyRewardsManager rewards = new BlackcombDailyRewardsManager();
					Assert.True(rewards.IsBlackcombDailyRewardsAvailable);
					rewards.TryStartDailyRewards();
					StandInGame.RunUntil(() => !rewards.IsWaitingForResponse);
					Assert.False(cache.rewardWasCollected);

					// The mandatory tutorials done, as their match reported them.
					game.Server.Player.Progress = GlobalVars.MandatoryTutorialIndex.ToString();
					StandInServer.GameServer server = game.Server;
					// Sums every item row of the def id, since the quantity may be split over
					// several rows; it reads `server`, which is reassigned after the restart.
					Func<long, int> held = itemDefId => server.Player.Items.Where(i => i.itemDef_id == itemDefId).Sum(i => i.quantity);
					// The reward's item must already be among the player's items, or the lookup
					// below throws.
					var before = game.Server.Player.Items.ToDictionary(i => i.itemDef_id, i => held(i.itemDef_id));
					start();
					Assert.True(game.Client.PlayerClient.Player.canCollectDailyRewards);
					Assert.True(cache.rewardWasCollected);
					// Today's entry is the single sequence of the user's policy whose streak
					// number equals the user's login sequence.
					DRSequenceDTO today = cache.GetAllSequencesForPolicy(cache.UserState.policy_id).Single(s => s.streakSequence == cache.UserState.loginSequence);
					ItemTxParamDTO reward = game.Client.ItemTxClient.GetItemTxParamsFromItemTxId(today.reward_itemTx_id.Value).Single();
					// For example, 100 held before and a reward of 25 must give 125, on the server
					// and in the client cache.
					Assert.Equal(before[reward.in_ItemDef_id] + reward.outChangeQuantity, held(reward.in_ItemDef_id));
					Assert.Equal(held(reward.in_ItemDef_id), game.Client.ItemTxClient.GetItemDefQuantity(reward.in_ItemDef_id));

					// The same day again, on the server restarted from its saved state.
					game.Server.Dispose();
					// Same port and state file, so the client reaches the restarted server and
					// sees the saved collection.
					server = new StandInServer.GameServer(game.Server.Port) { StateFile = game.Server.StateFile };
					server.Start();
					start();
					// The server is already gone, so a second try must not leave anything waiting
					// for a response.
					server.Dispose();
					rewards.TryStartDailyRewards();
					Assert.False(rewards.IsWaitingForResponse);
					Assert.False(cache.rewardWasCollected);
					Assert.Equal(before[reward.in_ItemDef_id] + reward.outChangeQuantity, held(reward.in_ItemDef_id));
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
					ServiceLocator.Unregister<BlackcombInputManager>();
				}
			}
		}

		[Fact]
		public void CompletedDailyChallengeIsPaidOnceThroughTheChallengesManager()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				Singleton<ChallengesManager>.Destroy();
				GameLoader.DataManager = StandInServer.ServerData.Load();
				// One completed challenge paying 40 of item 5001 and one open challenge paying 90.
				game.Server.Player.Challenges = new FetchChallengeResponse { DailyChallenges = new[]
				{
					new DailyChallengeDto { Id = 7, Status = DailyChallengeStatus.COMPLETED, Rewards = "[{\"itemDefId\":5001,\"quantity\":40}]" },
					new DailyChallengeDto { Id = 8, Status = DailyChallengeStatus.OPEN, Rewards = "[{\"itemDefId\":5001,\"quantity\":90}]" }
				} };
				DailyChallengesClient daily = game.Client.ChallengesClient.DailyChallengesClient;
				// The client gets new DTO objects, so later status changes on the server are not
				// seen through shared references.
				game.Client.ChallengesClient.UpdateChallengeData(new FetchChallengeResponse
				{
					DailyChallenges = game.Server.Player.Challenges.DailyChallenges.Select(c => new DailyChallengeDto { Id = c.Id, Status = c.Status, Rewards = c.Rewards }).ToArray()
				});
				Assert.Equal(new long[] { 7 }, daily.CompletedChallenges.Keys.ToArray());
				Assert.Equal(new long[] { 8 }, daily.OpenChallenges.Keys.ToArray());

				// Marking the open challenge has no effect; only the completed one becomes
				// rewarded.
				daily.MarkQuestForRewardCollection(8);
				daily.MarkQuestForRewardCollection(7);
				Assert.Equal(new long[] { 7 }, daily.RewardedChallenges.Keys.ToArray());

				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				StandInGame.RunUntil(() => done);

				Assert.Empty(UnityEngine.StandIn.FrameLoop.Exceptions);
				Assert.Null(ScreenManager.Instance.GetTopScreen());
				Assert.Equal(DailyChallengeStatus.REWARDED, game.Server.Player.Challenges.DailyChallenges[0].Status);
				// Exactly 40, not 90 or 80: only challenge 7 is paid, and only once.
				Assert.Equal(40, game.Server.Player.Items.Single(i => i.itemDef_id == 5001).quantity);
				Assert.Equal(40, game.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(5001).quantity);
			}
		}
	}
}
