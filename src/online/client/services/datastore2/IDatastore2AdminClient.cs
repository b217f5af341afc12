using online.client.bootstrap;
using online.common.services.datastore2;

namespace online.client.services.datastore2
{
	/// <summary>
	/// Datastore2 admin API client.
	/// </summary>
	public interface IDatastore2AdminClient 
    {
        /// <summary>
        /// Gets the key listing.
        /// </summary>
        IServiceRequest<GetKeyListingAdminResponse> GetKeyListing (string userId);


		/// <summary>
		/// Sets the keys.
		/// </summary>
		IServiceRequest<SetKeysAdminResponse> SetKeys (string userId, SetKeyValueAdminDTO[] keysToSet);


		/// <summary>
		/// Gets the keys.
		/// </summary>
		IServiceRequest<GetKeysAdminResponse> GetKeys (string userId, string[] keys);


		/// <summary>
		/// Deletes the keys.
		/// </summary>
		IServiceRequest<DeleteKeysAdminResponse> DeleteKeys (string userId, string[] keys);


	}
}
