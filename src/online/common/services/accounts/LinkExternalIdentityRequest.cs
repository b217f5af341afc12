/*
 * Authenticated POST body linking outside credentials, with a display name and the allowMove flag.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/linkExternalIdentity", "POST")]
	[RhAuthenticated]
	public class LinkExternalIdentityRequest
	{
		public string displayName;
		public ExternalAuthentication[] externalAuthentications;
		public bool allowMove;
	}
}
