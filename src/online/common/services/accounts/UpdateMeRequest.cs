/*
 * Authenticated POST to /accounts/me with profile fields; meta is sent as a plain string.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/me", "POST")]
	[RhAuthenticated]
	public class UpdateMeRequest
	{
		public string displayName;
		public string countryCode;
		public string email;
		public string password;
		public string meta;
	}
}
