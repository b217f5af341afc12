/*
 * A request with no fields, sent by POST to the gifting refresh route.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/refresh", "POST")]
	[RhAuthenticated]
	public class RefreshGiftingSystemRequest
	{
	}
}
