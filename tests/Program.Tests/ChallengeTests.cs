using System.Collections.Generic;
using blackcomb.client.services.achievementChallenge;
using blackcomb.client.services.asyncpvp;
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.challenges;
using online.common.services.matches;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class ChallengeTests
	{
		static void EndAMatch(OnlineSession session)
		{
			OnlineSession.Run(session.Client.APVPClient.EndMatch(new APVPMatchEndParameters
			{
				defenderUserID = 2001,
				matchId = 1,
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

				achievements.MarkQuestForRewardCollection(11);
				achievements.MarkQuestForRewardCollection(12);
				Assert.Equal(new long[] { 11 }, achievements.OpenAchievements.Keys);
				Assert.Empty(achievements.CompletedAchievements);
				Assert.Equal(new long[] { 12 }, achievements.RewardedAchievements.Keys);

				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				Assert.True(OnlineSession.RunFramesUntil(() => done));

				Assert.Equal(new long[] { 12 }, session.Server.Player.CollectedChallenges);
				Assert.Empty(achievements.RewardedAchievements);
				Assert.False(ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
				Assert.Empty(FrameLoop.Exceptions);
			}
		}
	}
}
