/*
 * Authenticated POST reading the given keys; it names no user.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/datastore2/getKeys", "POST")]
	[RhAuthenticated]
	public class GetKeysRequest
	{
		public string[] keys;
	}
}
