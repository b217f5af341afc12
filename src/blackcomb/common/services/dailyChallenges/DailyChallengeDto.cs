/*
 * Carries one daily challenge, with its challenge, progress and reward data as strings and its end
 * date as an Int64, and defines the integer Status codes 0 to 3: open, completed, rewarded and
 * expired.
 */
using System;

namespace blackcomb.common.services.dailyChallenges
{
    public class DailyChallengeDto
    {
        public DailyChallengeDto()
        {
        }

        public Int64 Id { get; set; }
        public string Challenge { get; set; }
        public string Progress { get; set; }
        public string Rewards { get; set; }
        public Int64 EndDate { get; set; }
        public int Status { get; set; }
    }

    public class DailyChallengeStatus
    {
		public const int OPEN = 0;
		public const int COMPLETED = 1;
		public const int REWARDED = 2;
		public const int EXPIRED = 3;
    }
}
