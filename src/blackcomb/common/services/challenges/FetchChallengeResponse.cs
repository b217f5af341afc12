/*
 * Groups the challenge state returned inside the match start, match end and period reward
 * responses: current and previous daily challenges, mission and achievement challenge arrays, and
 * an item transaction output, all starting null.
 */
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.missionChallenge;
using blackcomb.common.services.achievementChallenge;
using online.common.services.itemtx;

namespace blackcomb.common.services.challenges
{
    public class FetchChallengeResponse
    {

		public DailyChallengeDto[] DailyChallenges { get; set; }
		public DailyChallengeDto[] PreviousDailyChallenges { get; set; }
        public ItemTxResponse.TxOutputDTO TxOutput { get; set; }
		public MissionChallengeDto[] MissionChallenges { get; set; }
		public AchievementChallengeDto[] AchievementChallenges { get; set; }

    }
}
