/*
 * Carries one achievement challenge record, with challenge, progress and rewards held as strings
 * and an integer status, alongside AchievementStatus, which names the integer states 0 to 3: open,
 * completed, rewarded and expired.
 */
namespace blackcomb.common.services.achievementChallenge
{
    public class AchievementChallengeDto
    {
        public AchievementChallengeDto() { }

        public long Id { get; set; }

        public string Challenge { get; set; }

        public string Progress { get; set; }

        public string Rewards { get; set; }

        public int Status { get; set; }
    }

    public class AchievementStatus
    {
        public const int OPEN = 0;
        public const int COMPLETED = 1;
        public const int REWARDED = 2;
        public const int EXPIRED = 3;
    }
}
