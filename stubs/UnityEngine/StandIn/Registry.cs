// Part of the Unity stand-in (no Unity counterpart): live engine objects in order of creation, kept by instance id.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal sealed class Registry<T> : IEnumerable<T> where T : Object
	{
		readonly SortedDictionary<int, T> items = new SortedDictionary<int, T>();

		public int Count
		{
			get { return items.Count; }
		}

		public void Add(T item)
		{
			items[item.GetInstanceID()] = item;
		}

		public void Remove(T item)
		{
			T found;
			if (items.TryGetValue(item.GetInstanceID(), out found) && ReferenceEquals(found, item))
				items.Remove(item.GetInstanceID());
		}

		public void Clear()
		{
			items.Clear();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
