// Stand-in for Unity's UnityEngine.Rendering.CompareFunction.
namespace UnityEngine.Rendering
{
	public enum CompareFunction
	{
		Always = 8
	}
}
