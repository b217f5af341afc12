using System;
using online.common.services.iap;

namespace online.common.services.dailyrewards
{
	[RhRoute("/dailyrewards/watchAdBonus", "POST")]
	[RhAuthenticated]
	public class WatchAdBonusRequest
	{
		/// <summary>
		/// Same fields as RepairStreakByWatchAdRequest, but posted to the watchAdBonus route.
		/// </summary>
		public PurchaseClientType provider { get; set; }
		public string wadPayload { get; set; }
		public DateTime loginLocalTime { get; set; }
		public ObfuscatedFriendCount friendCount { get; set; }
	}
}
