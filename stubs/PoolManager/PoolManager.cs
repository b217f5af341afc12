// Stand-in for Path-o-logical Games' PathologicalGames.PoolManager: the SpawnPools of the scene, by pool name.
using System.Collections.Generic;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();

		public static void ResetStaticVariables()
		{
			Pools.Clear();
		}
	}
}
