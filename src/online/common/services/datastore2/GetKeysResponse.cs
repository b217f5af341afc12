/*
 * Entries returned for a read, as GetKeyValueDTO.
 */
namespace online.common.services.datastore2
{
	public class GetKeysResponse
	{
		public GetKeyValueDTO[] kvps;
	}
}
