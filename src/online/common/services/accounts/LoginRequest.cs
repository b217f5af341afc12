/*
 * POST to /accounts/login with user id, account secret, outside credentials and country code.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/login", "POST")]
	public class LoginRequest
	{
		public string userId;
		public string accountSecret;
		public ExternalAuthentication[] externalAuthentications;
		public string countryCode;
	}
}
