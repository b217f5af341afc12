/*
 * Declares the authenticated POST request that collects challenge rewards, with separate Int64 id
 * lists for daily, mission and achievement challenges.
 */
using System;
using System.Collections.Generic;

using online. common;

namespace blackcomb.common.services.challenges
{
    [RhRoute("/blackcombChallenge/collectRewards", "POST")]
	[RhAuthenticated]
    public class CollectChallengeRewardsRequest
    {
        public List<Int64> dailyChallengeIds { get; set; }
		public List<Int64> missionChallengeIds { get; set; }
		public List<Int64> achievementChallengeIds { get; set; }

		public static void WriteManifestToLocalStorage ()
		{
		}
	}
}
