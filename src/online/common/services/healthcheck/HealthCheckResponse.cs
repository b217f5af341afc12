/*
 * Server status for a client: a client support string, store URL data per key, the server time,
 * build number and version, data versions per key, and CDN strings.
 */
using System;
using System.Collections.Generic;

namespace online.common.services.healthcheck
{
	public class HealthCheckResponse
	{
		public string clientSupport;
		public Dictionary<string, StoreUrlData> storeUrls;
		public DateTime serverTime;
		public long serverBuildNumber;
		public string serverVersion;
		public Dictionary<string, int> dataVersions;
		public string cdn;
		public string cdns;

		/// <summary>
		/// CDN and CDNs are read-only views that return the cdn and cdns fields unchanged.
		/// </summary>
		public string CDN { get { return cdn; } }
		public string CDNs { get { return cdns; } }
	}
}
