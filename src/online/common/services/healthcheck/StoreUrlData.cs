/*
 * A store URL paired with a minimum version string.
 */
namespace online.common.services.healthcheck
{
	public class StoreUrlData
	{
		public string storeUrl;
		public string minimumVersion;
	}
}
