/*
 * Response of that route: the key-value DTOs the server returns as updated data.
 */
using online.common.services.datastore2;

namespace offerPacks
{
	public class OfferPackUpdateResponse
	{
		public GetKeyValueDTO[] UpdatedData { get; set; }
	}
}
