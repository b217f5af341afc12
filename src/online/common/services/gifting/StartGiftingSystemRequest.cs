/*
 * A request with no fields, sent by POST to the gifting start route.
 */
namespace online.common.services.gifting
{
	[RhRoute("/gifting/start", "POST")]
	[RhAuthenticated]
	public class StartGiftingSystemRequest
	{
	}
}
