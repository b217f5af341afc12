namespace online.common.services.bulkgift
{
	[RhRoute("/bulkgift/collect", "POST")]
	[RhAuthenticated]
	public class CollectBulkGiftsRequest
	{
	}
}
