namespace online.client.services.itemtx
{
    /// <summary>
    /// Interface for a local, datafile-based cache that can store and retrieve data using encryption.
    /// </summary>
    public interface IPersistentEncryptedCache
    {
        /// <summary>
        /// Saves the given data to the file that corresponds to the given user and cache key.
        /// </summary>
        /// <typeparam name="T">The type of data to save</typeparam>
        /// <param name="userId">The user ID that the data is associated with</param>
        /// <param name="key">The cache key to reference the data with</param>
        /// <param name="data">The data to save</param>
        void Save<T>(long userId, string key, T data);

        /// <summary>
        /// Loads the data from the file that corresponds to the given user and cache key.
        /// </summary>
        /// <typeparam name="T">The type of data to load</typeparam>
        /// <param name="userId">The user ID that the data is associated with</param>
        /// <param name="key">The cache key to reference the data with</param>
        /// <returns>The loaded data</returns>
        T Load<T>(long userId, string key);
    }
}
