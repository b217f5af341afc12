/*
 * Authenticated admin POST deleting keys from the user named by user_id.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/admin/datastore2/deleteKeys", "POST")]
	[RhAuthenticated]
	public class DeleteKeysAdminRequest
	{
		public string user_id;
		public string[] keys;
	}
}
