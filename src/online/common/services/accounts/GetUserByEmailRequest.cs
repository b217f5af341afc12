/*
 * POST body for /accounts/getUserByEmail; carries no RhAuthenticated mark.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/getUserByEmail", "POST")]
	public class GetUserByEmailRequest
	{
		public string email;
		public string password;
	}
}
