/*
 * Authenticated admin POST storing key-value entries for user_id.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/admin/datastore2/setKeys", "POST")]
	[RhAuthenticated]
	public class SetKeysAdminRequest
	{
		public string user_id;
		public SetKeyValueAdminDTO[] kvps;
	}
}
