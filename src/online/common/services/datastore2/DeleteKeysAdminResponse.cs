/*
 * Keys the server reports deleted by an admin delete.
 */
namespace online.common.services.datastore2
{
	public class DeleteKeysAdminResponse
	{
		public string[] deletedKeys;
	}
}
