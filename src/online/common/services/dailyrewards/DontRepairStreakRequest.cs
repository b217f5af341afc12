using System;

namespace online.common.services.dailyrewards
{
	[RhRoute("/dailyrewards/dontRepairStreak", "POST")]
	[RhAuthenticated]
	public class DontRepairStreakRequest
	{
		public DateTime loginLocalTime { get; set; }
		/// <summary>
		/// Same time and friend-count fields as the other daily-rewards requests.
		/// </summary>
		public ObfuscatedFriendCount friendCount { get; set; }
	}
}
