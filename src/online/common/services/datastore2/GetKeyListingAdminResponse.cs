/*
 * Key names the server returns for an admin listing.
 */
namespace online.common.services.datastore2
{
	public class GetKeyListingAdminResponse
	{
		public string[] keys;
	}
}
