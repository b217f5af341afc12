/*
 * User record returned by the server after a profile update.
 */
using online.db;

namespace online.common.services.accounts
{
	public class UpdateMeResponse
	{
		public UserDTO user;
	}
}
