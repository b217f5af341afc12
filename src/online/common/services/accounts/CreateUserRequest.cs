/*
 * Body of the POST to /accounts/create; it carries no RhAuthenticated mark.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/create", "POST")]
	public class CreateUserRequest
	{
		public string deviceId;
		public string displayName;
		public ExternalAuthentication[] externalAuthentications;
		public bool forceMove;
		public string countryCode;
	}
}
