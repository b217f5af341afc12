// Stand-in for Path-o-logical Games' PathologicalGames.SpawnPoolsDict: the SpawnPools by name. The game's scenes
// (not written here) hold a pool for each name the game asks for: a pool not yet there is made, as its scene holds it,
// when it is first asked for; its prefabs come from the host's assets by name (SpawnPool).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				if (!TryGetValue(poolName, out pool))
				{
					pool = new GameObject(poolName).AddComponent<SpawnPool>();
				}
				return pool;
			}
			set { pools[poolName] = value; }
		}

		public bool ContainsKey(string poolName)
		{
			return this[poolName] != null;
		}

		public bool TryGetValue(string poolName, out SpawnPool pool)
		{
			return pools.TryGetValue(poolName, out pool) && pool != null;
		}

		public bool Remove(string poolName)
		{
			return pools.Remove(poolName);
		}

		public void Clear()
		{
			pools.Clear();
		}
	}
}
