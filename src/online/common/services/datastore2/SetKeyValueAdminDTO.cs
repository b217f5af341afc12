/*
 * A key and value to store, with optional time to live in seconds.
 */
namespace online.common.services.datastore2
{
	public class SetKeyValueAdminDTO
	{
		public string k;
		public string v;
		public long? ttlSeconds;
	}
}
