/*
 * One stored key k, value v and optional last modified time.
 */
namespace online.common.services.datastore2
{
	public class GetKeyValueDTO
	{
		public string k;
		public string v;
		public long? lastModifiedOn;
	}
}
