namespace common.x.persistence
{
	/// <summary>
	/// Used to persist data per user.
	/// </summary>
	public interface IPersistor
	{
		/// <summary>
		/// Save the specified userId, key, and data.
		/// </summary>
		void Save(long userId, byte[] key, byte[] data);

		/// <summary>
		/// Load the specified userId and key.
		/// </summary>
		byte[] Load(long userId, byte[] key);
	}
}
