using online.common.services.datastore2;

namespace offerPacks
{
	public class OfferPackDataResponse
	{
		/// <summary>
		/// The offer pack data as datastore key/value entries.
		/// </summary>
		public GetKeyValueDTO[] Kvp { get; set; }
	}
}
