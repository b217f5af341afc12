using System.Collections.Generic;

namespace common.x
{
	/// <summary>
	/// A dictionary whose indexer reads a missing key as the default value instead of throwing.
	/// </summary>
	public class XDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary<TKey, TValue>
	{
		public XDictionary()
		{
		}

		public new TValue this[TKey key]
		{
			get
			{
				TValue value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		TValue IDictionary<TKey, TValue>.this[TKey key]
		{
			get { return this[key]; }
			set { this[key] = value; }
		}
	}
}
