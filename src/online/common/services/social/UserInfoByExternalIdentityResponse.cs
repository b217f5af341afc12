/*
 * Response that carries an array of external identity records.
 */
using online.common.services.accounts;

namespace online.common.services.social
{
	public class UserInfoByExternalIdentityResponse
	{
		public ExternalIdentityDTO[] externalIdentities;
	}
}
