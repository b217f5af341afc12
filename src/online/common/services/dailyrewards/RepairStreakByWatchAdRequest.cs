using System;
using online.common.services.iap;

namespace online.common.services.dailyrewards
{
	[RhRoute("/dailyrewards/repairStreakByWatchAd", "POST")]
	[RhAuthenticated]
	public class RepairStreakByWatchAdRequest
	{
		/// <summary>
		/// provider reuses PurchaseClientType, which lists ad networks alongside app stores.
		/// </summary>
		public PurchaseClientType provider { get; set; }
		public string wadPayload { get; set; }
		public DateTime loginLocalTime { get; set; }
		public ObfuscatedFriendCount friendCount { get; set; }
	}
}
