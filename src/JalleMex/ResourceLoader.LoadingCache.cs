using System.Collections.Generic;

namespace JalleMex
{
	public partial class ResourceLoader
	{
		/// <summary>
		/// Keeps the most recently used assets loaded beyond the airlocks that asked for them: at most 'capacity'
		/// of them, and 'keepCount' even when all unused ones are cleaned.
		/// </summary>
		public class LoadingCache
		{
			readonly string _name;
			readonly int _capacity;
			readonly int _keepCount;
			readonly LinkedList<KeyValuePair<string, UnityEngine.Object>> _entries = new LinkedList<KeyValuePair<string, UnityEngine.Object>>();

			public LoadingCache(string name, int capacity, int keepCount)
			{
				_name = name;
				_capacity = capacity < 1 ? 1 : capacity;
				_keepCount = keepCount < 0 ? 0 : keepCount;
			}

			public UnityEngine.Object GetAsset(string path)
			{
				for (LinkedListNode<KeyValuePair<string, UnityEngine.Object>> node = _entries.First; node != null; node = node.Next)
				{
					if (node.Value.Key == path)
					{
						_entries.Remove(node);
						_entries.AddFirst(node);
						return node.Value.Value;
					}
				}

				UnityEngine.Object asset = LoadAsset(path);
				if (asset != null)
				{
					_entries.AddFirst(new KeyValuePair<string, UnityEngine.Object>(path, asset));
					Trim(_capacity);
				}
				return asset;
			}

			public void CleanAllUnused()
			{
				Trim(_keepCount);
			}

			void Trim(int count)
			{
				while (_entries.Count > count)
				{
					_entries.RemoveLast();
				}
			}
		}
	}
}
