/*
 * Authenticated POST to /accounts/unlinkExternalIdentity naming identities by lookup.
 */
namespace online.common.services.accounts
{
	[RhRoute("/accounts/unlinkExternalIdentity", "POST")]
	[RhAuthenticated]
	public class UnlinkExternalIdentityRequest
	{
		public online.common.services.social.ExternalIdentityLookup[] externalIdentities;
	}
}
