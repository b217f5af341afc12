// Stand-in for Unity's UnityEngine.PrimitiveType.
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Capsule = 1
	}
}
