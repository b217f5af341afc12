/*
 * POST to /accounts/loginByEmail with email, password, outside credentials and country code.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/loginByEmail", "POST")]
	public class LoginByEmailRequest
	{
		public string email;
		public string password;
		public ExternalAuthentication[] externalAuthentications;
		public string countryCode;
	}
}
