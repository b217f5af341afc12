/*
 * Entries returned after an admin store, as GetKeyValueDTO.
 */
namespace online.common.services.datastore2
{
	public class SetKeysAdminResponse
	{
		public GetKeyValueDTO[] kvps;
	}
}
