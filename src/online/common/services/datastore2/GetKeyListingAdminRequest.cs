/*
 * Authenticated admin POST asking for the key listing of user_id.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/admin/datastore2/getKeyListing", "POST")]
	[RhAuthenticated]
	public class GetKeyListingAdminRequest
	{
		public string user_id;
	}
}
