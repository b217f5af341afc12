using System;
using System.Linq;
using blackcomb.client.services.dailyChallenges;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.tutorial;
using blackcomb.client.services;
using blackcomb.common.services;
using online.client.cache;
using online.common.services.photon;
using TalviNia.Analytics;
using UnityEngine;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class DailyTests
	{
		[Fact]
		public void DailyRewardsManagerCollectsTheDaysRewardOnce()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				LeanplumManager.ResetStaticVariables();
				Singleton<LeanplumManager>.Instance.AddVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 7623), "true", null);
				Singleton<LeanplumManager>.Instance.Initialize("app", "key", "1", LeanplumManager.LeanplumMode.Development, game.Server.Player.UserId, false);
				ServiceLocator.Unregister<BlackcombTutorialManager>();
				ServiceLocator.Register(new GameObject("tutorial").AddComponent<BlackcombTutorialManager>());
				BlackcombInputManager input = new BlackcombInputManager();
				ServiceLocator.Unregister<BlackcombInputManager>();
				ServiceLocator.Register(input);
				try
				{
					BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
					game.Client.PlayerClient.Update(start.player);

					online.common.services.itemtx.ItemInstanceDTO gold = game.Server.Player.Items.Single(i => i.itemDef_id == Catalog.DailyRewards[0][0]);
					int before = gold.quantity;
					BlackcombDailyRewardsManager rewards = new BlackcombDailyRewardsManager();
					Assert.True(rewards.IsBlackcombDailyRewardsAvailable);
					rewards.TryStartDailyRewards();
					Assert.True(rewards.IsWaitingForResponse);
					Assert.False(input.IsEnabled);
					StandInGame.RunUntil(() => !rewards.IsWaitingForResponse);
					Assert.True(input.IsEnabled);
					Assert.Null(ScreenManager.Instance.GetTopScreen());
					Assert.Same(game.Client.DailyRewardsClient.cache.UserState, game.Manager.LatestDailyRewardsResponse.userState);
					Assert.True(game.Client.DailyRewardsClient.cache.rewardWasCollected);
					Assert.Equal(1, game.Client.DailyRewardsClient.cache.UserState.loginSequence);
					Assert.Equal(before + Catalog.DailyRewards[0][1], gold.quantity);

					rewards.TryStartDailyRewards();
					StandInGame.RunUntil(() => !rewards.IsWaitingForResponse);
					Assert.False(game.Client.DailyRewardsClient.cache.rewardWasCollected);
					Assert.Equal(before + Catalog.DailyRewards[0][1], gold.quantity);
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
				game.Server.Player.Challenges = new FetchChallengeResponse { DailyChallenges = new[]
				{
					new DailyChallengeDto { Id = 7, Status = DailyChallengeStatus.COMPLETED, Rewards = "[{\"itemDefId\":5001,\"quantity\":40}]" },
					new DailyChallengeDto { Id = 8, Status = DailyChallengeStatus.OPEN, Rewards = "[{\"itemDefId\":5001,\"quantity\":90}]" }
				} };
				DailyChallengesClient daily = game.Client.ChallengesClient.DailyChallengesClient;
				game.Client.ChallengesClient.UpdateChallengeData(new FetchChallengeResponse
				{
					DailyChallenges = game.Server.Player.Challenges.DailyChallenges.Select(c => new DailyChallengeDto { Id = c.Id, Status = c.Status, Rewards = c.Rewards }).ToArray()
				});
				Assert.Equal(new long[] { 7 }, daily.CompletedChallenges.Keys.ToArray());
				Assert.Equal(new long[] { 8 }, daily.OpenChallenges.Keys.ToArray());

				daily.MarkQuestForRewardCollection(8);
				daily.MarkQuestForRewardCollection(7);
				Assert.Equal(new long[] { 7 }, daily.RewardedChallenges.Keys.ToArray());

				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				StandInGame.RunUntil(() => done);

				Assert.Empty(UnityEngine.StandIn.FrameLoop.Exceptions);
				Assert.Null(ScreenManager.Instance.GetTopScreen());
				Assert.Equal(DailyChallengeStatus.REWARDED, game.Server.Player.Challenges.DailyChallenges[0].Status);
				Assert.Equal(40, game.Server.Player.Items.Single(i => i.itemDef_id == 5001).quantity);
				Assert.Equal(40, game.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(5001).quantity);
			}
		}
	}
}
