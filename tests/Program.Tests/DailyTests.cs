using System;
using System.Linq;
using blackcomb.client.services.dailyChallenges;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.tutorial;
using online.client.dateTimeProvider;
using online.client.services.dailyrewards;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class DailyTests
	{
		sealed class Clock : IDateTimeProvider
		{
			public DateTime now;
			public DateTime LocalNow() { return now; }
			public DateTime UtcNow() { return now; }
		}

		static DailyRewardsCache Login(StandInGame game, Clock clock)
		{
			Assert.NotNull(StandInGame.Run(game.Client.ServicesClient.BlackcombStartDailyRewards(new BlackcombTutorialDTO(), 0, clock)));
			return game.Client.DailyRewardsClient.cache;
		}

		[Fact]
		public void FirstLoginOfEachDayCollectsTheStreakRewardAndAMissedDayRestartsIt()
		{
			using (StandInGame game = new StandInGame())
			{
				Clock clock = new Clock { now = new DateTime(2026, 3, 2, 9, 0, 0) };
				DailyRewardsCache cache = Login(game, clock);
				Assert.True(cache.rewardWasCollected);
				Assert.Equal(1, cache.UserState.loginSequence);

				clock.now = clock.now.AddHours(10);
				Assert.False(Login(game, clock).rewardWasCollected);

				clock.now = clock.now.AddHours(6);
				cache = Login(game, clock);
				Assert.True(cache.rewardWasCollected);
				Assert.Equal(2, cache.UserState.loginSequence);
				long[] coins = game.Server.Player.Items.Single(i => i[1] == GameServer.DailyRewardItemDefId);
				Assert.Equal(3 * GameServer.DailyRewardPerStreakDay, coins[2]);

				clock.now = clock.now.AddDays(2);
				cache = Login(game, clock);
				Assert.True(cache.rewardWasCollected);
				Assert.True(cache.UserState.streakBroken);
				Assert.Equal(1, cache.UserState.missedDays);
				Assert.Equal(1, cache.UserState.loginSequence);
			}
		}

		[Fact]
		public void CompletedDailyChallengeIsPaidOnceThroughTheChallengesManager()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				Singleton<ChallengesManager>.Destroy();
				GameLoader.DataManager = new Lornetro.SimDataManager();
				game.Server.DailyChallenges.Add(new DailyChallengeDto { Id = 7, Status = DailyChallengeStatus.COMPLETED, Rewards = "[{\"itemDefId\":5001,\"quantity\":40}]" });
				game.Server.DailyChallenges.Add(new DailyChallengeDto { Id = 8, Status = DailyChallengeStatus.OPEN, Rewards = "[{\"itemDefId\":5001,\"quantity\":90}]" });
				DailyChallengesClient daily = game.Client.ChallengesClient.DailyChallengesClient;
				game.Client.ChallengesClient.UpdateChallengeData(new FetchChallengeResponse
				{
					DailyChallenges = game.Server.DailyChallenges.Select(c => new DailyChallengeDto { Id = c.Id, Status = c.Status, Rewards = c.Rewards }).ToArray()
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
				Assert.Equal(DailyChallengeStatus.REWARDED, game.Server.DailyChallenges[0].Status);
				Assert.Equal(40, game.Server.Player.Items.Single(i => i[1] == 5001)[2]);
				Assert.Equal(40, game.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(5001).quantity);
			}
		}
	}
}
