using System;

namespace online.common.services.dailyrewards
{
	[RhRoute("/dailyrewards/repairStreakByItemTx", "POST")]
	[RhAuthenticated]
	public class RepairStreakByItemTxRequest
	{
		/// <summary>
		/// Carries no item id; only time and friend count are sent.
		/// </summary>
		public DateTime loginLocalTime { get; set; }
		public ObfuscatedFriendCount friendCount { get; set; }
	}
}
