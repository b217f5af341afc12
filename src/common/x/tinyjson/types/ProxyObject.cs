using System;
using System.Collections;
using System.Collections.Generic;

namespace common.x.tinyjson.types
{
	/// <summary>
	/// A JSON object as an ordered-by-insertion-agnostic dictionary of decoded values, enumerable
	/// as key/value pairs.
	/// </summary>
	public sealed class ProxyObject : Variant, IEnumerable<KeyValuePair<string, Variant>>
	{
		public const string TypeHintName = "@type";

		private readonly Dictionary<string, Variant> dict = new Dictionary<string, Variant>();

		IEnumerator<KeyValuePair<string, Variant>> IEnumerable<KeyValuePair<string, Variant>>.GetEnumerator()
		{
			return dict.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return dict.GetEnumerator();
		}

		public void Add(string key, Variant item)
		{
			// A duplicate key overwrites the earlier value instead of throwing, so the last one
			// wins.
			dict[key] = item;
		}

		public bool TryGetValue(string key, out Variant item)
		{
			return dict.TryGetValue(key, out item);
		}

		public string TypeHint
		{
			get
			{
				Variant item;
				if (TryGetValue(TypeHintName, out item) && item != null)
				{
					return item.ToString();
				}
				return null;
			}
		}

		public override string ToString(IFormatProvider provider)
		{
			// An object's string form is its JSON text, not a scalar.
			return JSON.Dump(this);
		}
	}
}
