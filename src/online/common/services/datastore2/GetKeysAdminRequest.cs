/*
 * Authenticated admin POST reading the given keys of user_id.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/admin/datastore2/getKeys", "POST")]
	[RhAuthenticated]
	public class GetKeysAdminRequest
	{
		public string user_id;
		public string[] keys;
	}
}
