using System;

namespace common.x.persistence
{
	/// <summary>
	/// Used to save/load raw data to local storage.
	/// </summary>
	public interface IRawPersistor
	{
		/// <summary>
		/// Save the specified key and value.
		/// </summary>
		void Save(byte[] key, params ArraySegment<byte>[] values);

		/// <summary>
		/// Load the specified key.
		/// </summary>
		byte[] Load(byte[] key);

		/// <summary>
		/// Remove the specified key.
		/// </summary>
		void Remove(byte[] key);
	}
}
