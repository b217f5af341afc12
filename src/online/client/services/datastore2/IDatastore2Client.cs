using online.client.bootstrap;
using online.common.services.datastore2;

namespace online.client.services.datastore2
{
	/// <summary>
	/// Datastore2 API client.
	/// </summary>
	public interface IDatastore2Client 
    {
        /// <summary>
        /// Sets the keys.
        /// </summary>
        IServiceRequest<SetKeysResponse> SetKeys (SetKeyValueDTO[] keysToSet);


		/// <summary>
		/// Gets the keys.
		/// </summary>
		IServiceRequest<GetKeysResponse> GetKeys (string[] keys);


		/// <summary>
		/// Deletes the keys.
		/// </summary>
		IServiceRequest<DeleteKeysResponse> DeleteKeys (string[] keys);
	}
}
