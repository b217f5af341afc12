// Part of the Unity stand-in (no Unity counterpart): live engine objects in order of creation, kept by instance id.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal sealed class Registry<T> : IEnumerable<T> where T : Object
	{
		readonly SortedDictionary<int, T> items = new SortedDictionary<int, T>();

		public void Add(T item)
		{
			lock (items)
				items[item.GetInstanceID()] = item;
		}

		public void Remove(T item)
		{
			lock (items)
			{
				T found;
				if (items.TryGetValue(item.GetInstanceID(), out found) && ReferenceEquals(found, item))
					items.Remove(item.GetInstanceID());
			}
		}

		public void Clear()
		{
			lock (items)
				items.Clear();
		}

		// Enumerates a snapshot, so objects may be made or destroyed meanwhile.
		public IEnumerator<T> GetEnumerator()
		{
			T[] snapshot;
			lock (items)
			{
				snapshot = new T[items.Count];
				items.Values.CopyTo(snapshot, 0);
			}
			return ((IEnumerable<T>)snapshot).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
