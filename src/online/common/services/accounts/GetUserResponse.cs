/*
 * User id, user record, linked identities, a result string and save game description.
 */
using online.db;

namespace online.common.services.accounts
{
	public class GetUserResponse
	{
		public string userId;
		public UserDTO user;
		public ExternalIdentityDTO[] externalIdentities;
		public string result;
		public SaveGameDescription saveGameDesc;
	}
}
