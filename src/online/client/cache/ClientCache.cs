/*
 * Keeps server data on disk for one signed-in user as UTF-8 JSON text, stored through a directory
 * persistor under keys built from each name. Every typed load and save goes through one JSON pair.
 * A missing or empty entry loads as the type's default, an entry that fails to parse is reported
 * and deleted, and saving null deletes the entry. The user's id is stored under its own key, and
 * when a different non-zero user is set, every "*.blob" file in the folder is deleted first.
 * SavePartial merges server changes into a stored array by id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using common.x.persistence;
using common.x.tinyjson;
using online.common.bootstrap.errorreporting;
using online.common.services.accounts;

namespace online.client.cache
{
	/// <summary>
	/// The client's copy of server data, kept in a directory as one JSON file per key
	/// (".KEY.blob"), with the server's hashes of what it holds, for one user at a time.
	/// </summary>
	public class ClientCache
	{
		/// <summary>
		/// Key of the entry holding the dictionary that LoadCacheHash and SaveCacheHash read and
		/// write.
		/// </summary>
		private const string HashKey = "his";
		private const string UserKey = "user";
		/// <summary>
		/// Without type hints, Load relies on the requested type alone to rebuild an object; public
		/// properties are written too.
		/// </summary>
		private const EncodeOptions Options = EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties;

		private readonly DirectoryPersistor persistor;
		private readonly IExceptionReporter exceptionReporter;
		/// <summary>
		/// 0 stands for no known user, and SetUser then leaves the stored entries alone.
		/// </summary>
		private long userId;

		/// <summary>
		/// An id that does not parse as a long becomes 0, which keeps whatever the folder already
		/// holds.
		/// </summary>
		public ClientCache(string userId, string path, IExceptionReporter exceptionReporter)
			: this(long.TryParse(userId, out long id) ? id : 0L, path, exceptionReporter)
		{
		}

		public ClientCache(long userId, string path, IExceptionReporter exceptionReporter)
		{
			this.exceptionReporter = exceptionReporter;
			// The persistor must exist before SetUser, which reads the folder through it and may
			// clear it.
			persistor = new DirectoryPersistor(path, exceptionReporter);
			SetUser(userId);
		}

		public string Path
		{
			get { return persistor.Directory; }
		}

		/// <summary>
		/// The folder, under the app's data folder, where a cache of the given name lives.
		/// </summary>
		public static string GetSerializationPathForDirectory(string directory)
		{
			// Example: "shop/items" becomes "cache/shop/items" with the platform's separator; the
			// result is a relative path.
			return System.IO.Path.Combine("cache", directory.Replace('/', System.IO.Path.DirectorySeparatorChar));
		}

		public void OnUserLogin(LoginResponse resp)
		{
			long id;
			// A null reply or an id that is not an invariant-culture integer leaves the current
			// user in place.
			if (resp != null && long.TryParse(resp.userId, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
			{
				SetUser(id);
			}
		}

		/// <summary>
		/// Makes the cache the given user's: what another user left in it is dropped.
		/// </summary>
		private void SetUser(long id)
		{
			userId = id;
			// Id 0 neither stores a user nor clears anything.
			if (id == 0)
			{
				return;
			}
			string stored = LoadText(UserKey);
			string current = id.ToString(CultureInfo.InvariantCulture);
			// Example: with "42" stored and a login as 7, Clear runs and then "7" is written. On a
			// first run nothing is stored, so nothing is cleared and "7" is written. With the same
			// id nothing happens.
			if (stored != current)
			{
				if (stored != null)
				{
					Clear();
				}
				SaveText(UserKey, current);
			}
		}

		public void Clear()
		{
			if (!Directory.Exists(Path))
			{
				return;
			}
			// Only files ending in ".blob" are removed. A file that fails with IOException is
			// reported, and the rest are still tried.
			foreach (string file in Directory.GetFiles(Path, "*.blob"))
			{
				try
				{
					File.Delete(file);
				}
				catch (IOException e)
				{
					Report(e);
				}
			}
		}

		private static byte[] KeyOf(string key)
		{
			// Example: key "user" reaches the persistor as the UTF-8 bytes of ".user.blob".
			return Encoding.UTF8.GetBytes("." + key + ".blob");
		}

		private string LoadText(string key)
		{
			byte[] bytes = persistor.Load(KeyOf(key));
			// A missing entry reads as null, which Load turns into default(T).
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		private void SaveText(string key, string text)
		{
			persistor.Save(KeyOf(key), new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)));
		}

		private T Load<T>(string key)
		{
			string text = LoadText(key);
			if (string.IsNullOrEmpty(text))
			{
				return default(T);
			}
			try
			{
				return JSON.Load(text).Make<T>();
			}
			catch (Exception e)
			{
				Report(e);
				// The unreadable entry is deleted, so later loads return the default at once
				// instead of failing again.
				DeleteEntry(key);
				return default(T);
			}
		}

		private void Save<T>(string key, T value)
		{
			// Saving null removes the entry, so a later Load returns default(T) as for a key that
			// was never saved.
			if (value == null)
			{
				DeleteEntry(key);
				return;
			}
			SaveText(key, JSON.Dump(value, Options));
		}

		public void DeleteEntry(string key)
		{
			persistor.Remove(KeyOf(key));
		}

		public Dictionary<string, string> LoadCacheHash()
		{
			return Load<Dictionary<string, string>>(HashKey);
		}

		public void SaveCacheHash(Dictionary<string, string> hash)
		{
			Save(HashKey, hash);
		}

		public T[] LoadObjectArray<T>(string key)
		{
			return Load<T[]>(key);
		}

		public void SaveObjectArray<T>(string key, T[] items)
		{
			Save(key, items);
		}

		public T LoadSingleObject<T>(string key)
		{
			return Load<T>(key);
		}

		public void SaveSingleObject<T>(string key, T item)
		{
			Save(key, item);
		}

		public string[] LoadStringArray(string key)
		{
			return Load<string[]>(key);
		}

		public void SaveStringArray(string key, string[] items)
		{
			Save(key, items);
		}

		/// <summary>
		/// Merges changed items into the stored array: an item replaces the stored one of the
		/// same id when it is newer, and deleted items are dropped.
		/// </summary>
		public void SavePartial<T, TKey>(string key, IEnumerable<T> changed, Func<T, TKey> idOf, Func<T, T, bool> isNewer, Func<T, bool> isDeleted)
		{
			// merged holds the latest item per id, and order keeps each id's first position. The
			// saved array therefore keeps the stored order, with new ids added at the end.
			Dictionary<TKey, T> merged = new Dictionary<TKey, T>();
			List<TKey> order = new List<TKey>();
			T[] stored = LoadObjectArray<T>(key) ?? new T[0];
			foreach (T item in stored)
			{
				TKey id = idOf(item);
				// A duplicate id in the stored array keeps its first place but takes the later
				// item's value.
				if (!merged.ContainsKey(id))
				{
					order.Add(id);
				}
				merged[id] = item;
			}
			if (changed != null)
			{
				foreach (T item in changed)
				{
					TKey id = idOf(item);
					T existing;
					// An id that is not stored yet is taken as is, without isNewer. A second copy
					// of it in changed is then compared with the first through isNewer.
					if (!merged.TryGetValue(id, out existing))
					{
						order.Add(id);
						merged[id] = item;
					}
					else if (isNewer(item, existing))
					{
						merged[id] = item;
					}
				}
			}
			List<T> result = new List<T>(order.Count);
			foreach (TKey id in order)
			{
				// isDeleted also applies to stored items, so a deleted item already on disk is
				// dropped too. Example: stored [A(1), B(2)] and changed [newer B'(2), deleted
				// C(3)] give order 1,2,3 and save [A, B'].
				if (!isDeleted(merged[id]))
				{
					result.Add(merged[id]);
				}
			}
			SaveObjectArray(key, result.ToArray());
		}

		private void Report(Exception e)
		{
			// With no reporter, errors are dropped without a trace.
			if (exceptionReporter != null)
			{
				exceptionReporter.Report("ClientCache(" + Path + "): " + e.Message, e.StackTrace);
			}
		}
	}
}
