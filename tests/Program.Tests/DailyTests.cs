using System;
using System.Linq;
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
	}
}
