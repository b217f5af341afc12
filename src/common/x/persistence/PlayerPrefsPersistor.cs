/*
 * Joins the saved segments into one buffer and stores it as base64 text, since PlayerPrefs holds
 * strings; Load reverses this.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace common.x.persistence
{
	/// <summary>
	/// Keeps raw data in Unity's PlayerPrefs, as base64 text under the key's UTF-8 text.
	/// </summary>
	public class PlayerPrefsPersistor : IRawPersistor
	{
		public void Save(byte[] key, params ArraySegment<byte>[] values)
		{
			MemoryStream data = new MemoryStream();
			foreach (ArraySegment<byte> value in values)
			{
				data.Write(value.Array, value.Offset, value.Count);
			}
			PlayerPrefs.SetString(Encoding.UTF8.GetString(key), Convert.ToBase64String(data.ToArray()));
			// Each save also writes PlayerPrefs to disk.
			PlayerPrefs.Save();
		}

		public byte[] Load(byte[] key)
		{
			string name = Encoding.UTF8.GetString(key);
			if (!PlayerPrefs.HasKey(name))
			{
				return null;
			}
			try
			{
				// Text that is not valid base64 loads as null, the same as an absent key.
				return Convert.FromBase64String(PlayerPrefs.GetString(name));
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public void Remove(byte[] key)
		{
			PlayerPrefs.DeleteKey(Encoding.UTF8.GetString(key));
		}
	}
}
