/*
 * Keys the server reports deleted by a delete call.
 */
namespace online.common.services.datastore2
{
	public class DeleteKeysResponse
	{
		public string[] deletedKeys;
	}
}
