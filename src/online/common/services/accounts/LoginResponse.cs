/*
 * Login reply: user id, session token and its expiry as a long, account secret, salt, user record,
 * identities, created flag and result string.
 */
using online.db;

namespace online.common.services.accounts
{
	public class LoginResponse
	{
		public string userId;
		public string sessionToken;
		public long sessionExpiry;
		public string accountSecret;
		public string salt;
		public UserDTO user;
		public ExternalIdentityDTO[] externalIdentities;
		public bool created;
		public string result;
	}
}
