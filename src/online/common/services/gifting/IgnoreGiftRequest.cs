/*
 * Lists the gift instance ids to ignore and is sent by POST to the gifting ignore route.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/ignore", "POST")]
	[RhAuthenticated]
	public class IgnoreGiftRequest
	{
		public long[] giftInstanceIds;
	}
}
