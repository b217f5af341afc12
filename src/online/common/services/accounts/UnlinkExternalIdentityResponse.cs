/*
 * External identities the server returns after an unlink call.
 */
namespace online.common.services.accounts
{
	public class UnlinkExternalIdentityResponse
	{
		public ExternalIdentityDTO[] externalIdentities;
	}
}
