/*
 * Entries returned after a store, as GetKeyValueDTO.
 */
namespace online.common.services.datastore2
{
	public class SetKeysResponse
	{
		public GetKeyValueDTO[] kvps;
	}
}
