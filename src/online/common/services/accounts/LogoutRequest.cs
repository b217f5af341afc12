/*
 * Empty authenticated POST to /accounts/logout; the route and session make the whole request.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/logout", "POST")]
	[RhAuthenticated]
	public class LogoutRequest
	{
	}
}
