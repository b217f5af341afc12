/*
 * Authenticated POST deleting keys; unlike the admin form, it names no user.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/datastore2/deleteKeys", "POST")]
	[RhAuthenticated]
	public class DeleteKeysRequest
	{
		public string[] keys;
	}
}
