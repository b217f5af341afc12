/*
 * Lists the gift instance ids to collect and is sent by POST to the gifting collect route.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/collect", "POST")]
	[RhAuthenticated]
	public class CollectGiftRequest
	{
		public long[] giftInstanceIds;
	}
}
