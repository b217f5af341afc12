/*
 * Stores each value in PlayerPrefs as the text "checksum:value" under a key prefixed with the user
 * id, and checks that checksum on every read. Each Save overload turns its value into text and
 * goes through SaveText. Every load method goes through LoadText, which yields null for a missing,
 * malformed or mismatching entry. Each typed loader then falls back to its default.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using common.x.tinyjson;
using UnityEngine;

namespace common.x.persistence
{
	/// <summary>
	/// Keeps values of one user in PlayerPrefs with a checksum beside each; a value whose checksum
	/// does not match (edited outside the game) reads as absent.
	/// </summary>
	public class AntiTamperPlayerPrefPersistor
	{
		private const string Salt = "atpp-9c1e";
		private readonly long userId;

		public AntiTamperPlayerPrefPersistor() : this(0L)
		{
		}

		public AntiTamperPlayerPrefPersistor(long userId)
		{
			this.userId = userId;
		}

		/// <summary>
		/// Prefixes the user id, e.g. user 42 and key "coins" give "42.coins"; the default
		/// constructor uses user 0.
		/// </summary>
		private string PrefKey(string key)
		{
			return userId.ToString(CultureInfo.InvariantCulture) + "." + key;
		}

		/// <summary>
		/// A salted SHA-256 over the prefixed key and the value, cut to its first 12 bytes, which
		/// base64 writes as 16 characters with no ':' among them. Since the prefixed key is hashed
		/// too, a value copied under another user or key fails the check.
		/// </summary>
		private string Checksum(string key, string value)
		{
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Salt + "|" + PrefKey(key) + "|" + value));
				return Convert.ToBase64String(hash, 0, 12);
			}
		}

		private void SaveText(string key, string value)
		{
			PlayerPrefs.SetString(PrefKey(key), Checksum(key, value) + ":" + value);
			PlayerPrefs.Save();
		}

		private string LoadText(string key)
		{
			string stored = PlayerPrefs.GetString(PrefKey(key), null);
			if (string.IsNullOrEmpty(stored))
			{
				return null;
			}
			// The first ':' ends the checksum, because base64 text has none; the value after it
			// may hold more colons.
			int split = stored.IndexOf(':');
			if (split < 0)
			{
				return null;
			}
			string value = stored.Substring(split + 1);
			return stored.Substring(0, split) == Checksum(key, value) ? value : null;
		}

		public bool HasPref(string key)
		{
			return LoadText(key) != null;
		}

		public void Save(string key, string value)
		{
			// Null is kept as an empty string, which still loads as "" because the stored text
			// keeps its checksum prefix and so is not empty.
			SaveText(key, value ?? string.Empty);
		}

		public void Save(string key, int value)
		{
			SaveText(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void Save(string key, ulong value)
		{
			SaveText(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void Save(string key, bool value)
		{
			SaveText(key, value ? "1" : "0");
		}

		public void SaveJSON<T>(string key, T value)
		{
			SaveText(key, JSON.Dump(value, EncodeOptions.NoTypeHints));
		}

		public string LoadString(string key, string defaultValue = null)
		{
			return LoadText(key) ?? defaultValue;
		}

		public string LoadStr(string key)
		{
			return LoadString(key);
		}

		public void SaveDateTime(string key, DateTime value)
		{
			// Stored as UTC ticks, so LoadDateTime returns a UTC DateTime; a local or unspecified
			// value is converted as local time first.
			SaveText(key, value.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));
		}

		public DateTime? LoadDateTime(string key)
		{
			long ticks;
			if (!long.TryParse(LoadText(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
			{
				return null;
			}
			return new DateTime(ticks, DateTimeKind.Utc);
		}

		public int LoadInt(string key, int defaultValue = 0)
		{
			int value;
			// TryParse fails on null, so an absent or mismatching entry gives defaultValue, as
			// does text that is not an int.
			return int.TryParse(LoadText(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public long LoadLong(string key, long defaultValue = 0L)
		{
			long value;
			return long.TryParse(LoadText(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public bool LoadBool(string key, bool defaultValue = false)
		{
			string text = LoadText(key);
			// Any present text other than "1" reads as false.
			return text == null ? defaultValue : text == "1";
		}

		public T LoadJSON<T>(string key)
		{
			string text = LoadText(key);
			if (text == null)
			{
				return default(T);
			}
			// Text that passed its checksum but does not decode into T also gives default(T).
			try
			{
				return JSON.Load(text).Make<T>();
			}
			catch (Exception)
			{
				return default(T);
			}
		}
	}
}
