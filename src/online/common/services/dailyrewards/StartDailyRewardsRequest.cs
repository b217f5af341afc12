using System;
using System.Collections.Generic;

namespace online.common.services.dailyrewards
{
	[RhRoute("/dailyrewards/start", "POST")]
	[RhAuthenticated]
	public class StartDailyRewardsRequest
	{
		public DateTime loginLocalTime { get; set; }
		public ObfuscatedFriendCount friendCount { get; set; }
		public string policyName { get; set; }
		/// <summary>
		/// Client's cache hashes; StartDailyRewardsResponse returns cacheHash with cacheUpdateData.
		/// </summary>
		public Dictionary<string, string> cacheHash { get; set; }
	}
}
