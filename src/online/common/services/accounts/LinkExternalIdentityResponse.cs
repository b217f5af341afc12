/*
 * Linked account, its identities, movedFromUserId, and an array of per-link results.
 */
using online.db;

namespace online.common.services.accounts
{
	public class LinkExternalIdentityResponse
	{
		public string userId;
		public UserDTO user;
		public ExternalIdentityDTO[] externalIdentities;
		public string movedFromUserId;
		public LinkExternalIdentityResult[] results;
	}
}
