/*
 * Shared daily reward fields plus cache update tables and a cache hash map.
 */
using System.Collections.Generic;

namespace online.common.services.dailyrewards
{
	public class StartDailyRewardsResponse : DailyRewardsBaseResponse
	{
		public DRCacheUpdateData cacheUpdateData;
		public Dictionary<string, string> cacheHash;
	}
}
