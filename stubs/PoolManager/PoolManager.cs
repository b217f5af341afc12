// Stand-in for Path-o-logical Games' PathologicalGames.PoolManager: the SpawnPools of the scene, by pool name.
namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

		public static void ResetStaticVariables()
		{
			Pools.Clear();
		}
	}
}
