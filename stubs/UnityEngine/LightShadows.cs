// Stand-in for Unity's UnityEngine.LightShadows.
namespace UnityEngine
{
	public enum LightShadows
	{
		None = 0,
		Hard = 1
	}
}
