// Stand-in for Unity's UnityEngine.Caching: no download cache is kept, so cleaning it always succeeds.
namespace UnityEngine
{
	public sealed class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
