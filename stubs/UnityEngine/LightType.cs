// Stand-in for Unity's UnityEngine.LightType.
namespace UnityEngine
{
	public enum LightType
	{
		Directional = 1,
		Point = 2
	}
}
