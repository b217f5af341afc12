/*
 * Registers a variable with the Leanplum manager before it starts and checks that Initialize
 * passes the fetched value to that variable's change callback and sets the daily reward and daily
 * challenge switches.
 */
using online.common.services.photon;
using TalviNia.Analytics;
using Xunit;

namespace Program.Tests
{
	// The operators' switches: the values the Leanplum SDK stand-in fetches from its settings file reach the game.
	public class LeanplumTests
	{
		[Fact]
		public void VariablesFetchedAtStartSwitchOnTheDailyRewardsAndChallenges()
		{
			LeanplumManager.ResetStaticVariables();
			Singleton<LeanplumManager>.Register(new UnityEngine.GameObject("leanplum").AddComponent<LeanplumManager>());
			BlackcombDailyRewardsManager rewards = new BlackcombDailyRewardsManager();
			string changedTo = null;
			// The variable starts at "false", so the callback must fire after Initialize to leave
			// changedTo at "true".
			Singleton<LeanplumManager>.Instance.AddVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 7623), "false", value => changedTo = value);
			// Before Initialize, daily rewards read as unavailable.
			Assert.False(rewards.IsBlackcombDailyRewardsAvailable);

			Singleton<LeanplumManager>.Instance.Initialize("app", "key", "1", LeanplumManager.LeanplumMode.Production, "player-1", true);

			Assert.True(Singleton<LeanplumManager>.Instance.initialized);
			Assert.Equal("true", changedTo);
			Assert.True(rewards.IsBlackcombDailyRewardsAvailable);
			Assert.True(new DailyChallenges().IsDailyChallengeEnabled);
		}
	}
}
