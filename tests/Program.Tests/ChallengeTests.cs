using System.Collections.Generic;
using blackcomb.client.services.achievementChallenge;
using blackcomb.client.services.asyncpvp;
using blackcomb.common.services.achievementChallenge;
using blackcomb.common.services.challenges;
using blackcomb.common.services.missionChallenge;
using UnityEngine;
using online.common.services.matches;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class ChallengeTests
	{
		static void EndAMatch(OnlineSession session)
		{
			session.Client.APVPClient.SimDataManager = new Lornetro.SimDataManager();
			long matchId = OnlineSession.Run(session.Client.APVPClient.StartMatch(2001, new blackcomb.common.services.players.BlackcombPartyDTO(), null)).matchDto.matchId;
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

				Assert.Contains("POST /blackcomb-backend-service/blackcombChallenge/collectRewards", session.Server.Requests);
				Assert.Empty(achievements.RewardedAchievements);
				Assert.False(ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
				Assert.Empty(FrameLoop.Exceptions);
			}
		}
	
		// A mission as the server sends it: its sim definition serialized, with the data cells' escapes.
		static MissionChallengeDto Mission(long id, string group, int order, int goal, int progress, int status)
		{
			string challenge = "{\"id\":" + id + ",\"name\":\"MISSION_" + id + "\",\"group\":\"" + group + "\",\"order\":" + order +
				",\"challengeGoal\":\"" + goal + "\",\"challengeType\":\"{&quot;type&quot;:&quot;win&quot;}\"" +
				",\"reward\":\"[{&quot;itemDefId&quot;:900&comma;&quot;quantity&quot;:" + id + "}]\"}";
			return new MissionChallengeDto { Id = id, Challenge = challenge, Progress = progress.ToString(), Rewards = "[{\"itemDefId\":900,\"quantity\":1}]", Status = status };
		}

		[Fact]
		public void MissionsAreListedMostAdvancedFirstAndACompletedOneIsCollected()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				session.Server.Player.Challenges = new FetchChallengeResponse
				{
					MissionChallenges = new[]
					{
						Mission(21, "A", 1, 4, 2, MissionStatus.OPEN),
						Mission(22, "B", 2, 3, 3, MissionStatus.COMPLETED),
						Mission(23, "C", 0, 5, 0, MissionStatus.OPEN)
					}
				};
				EndAMatch(session);

				MissionPanel panel = new GameObject("missions").AddComponent<MissionPanel>();
				// Unity does not serialize a list of delegates, so it stays null on a new panel; the stand-in makes it empty.
				panel.challengeSortFuncs = null;
				List<MissionChallengeViewModel> missions = new List<MissionChallengeViewModel>();
				foreach (MissionChallengeDto dto in session.Client.ChallengesClient.MissionChallengeClient.OpenChallenges.Values)
				{
					missions.Add(new MissionChallengeViewModel(ChallengeHelpers.GetMissionChallengeSimDef(dto.Challenge)));
				}
				foreach (MissionChallengeDto dto in session.Client.ChallengesClient.MissionChallengeClient.CompletedChallenges.Values)
				{
					missions.Add(new MissionChallengeViewModel(ChallengeHelpers.GetMissionChallengeSimDef(dto.Challenge)));
				}
				missions.Sort(panel.ChallengeSortFunc);

				Assert.Equal(new long[] { 22, 21, 23 }, missions.ConvertAll(m => m.ChallengeId));
				Assert.True(missions[0].IsComplete);
				Assert.False(missions[1].IsComplete);
				Assert.Equal(0.5f, missions[1].NormalizedProgress);
				Assert.Equal(900, missions[0].RewardItemDefId);
				Assert.Equal(22, missions[0].RewardQuantity);

				session.Client.ChallengesClient.MissionChallengeClient.MarkQuestForRewardCollection(22);
				bool done = false;
				Singleton<ChallengesManager>.Instance.CollectRewards(() => done = true);
				Assert.True(OnlineSession.RunFramesUntil(() => done));

				Assert.Contains("POST /blackcomb-backend-service/blackcombChallenge/collectRewards", session.Server.Requests);
				Assert.Empty(session.Client.ChallengesClient.MissionChallengeClient.RewardedChallenges);
				Assert.Equal(2, session.Client.ChallengesClient.MissionChallengeClient.MissionChallengesCount);
			}
		}
	}
}
