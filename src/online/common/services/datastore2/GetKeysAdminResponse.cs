/*
 * Entries returned for an admin read, as GetKeyValueDTO.
 */
namespace online.common.services.datastore2
{
	public class GetKeysAdminResponse
	{
		public GetKeyValueDTO[] kvps;
	}
}
