/*
 * Authenticated POST storing key-value entries; it names no user.
 */
namespace online.common.services.datastore2
{
	[RhRoute("/datastore2/setKeys", "POST")]
	[RhAuthenticated]
	public class SetKeysRequest
	{
		public SetKeyValueDTO[] kvps;
	}
}
