// Stand-in for Unity's UnityEngine.AnimatorCullingMode.
namespace UnityEngine
{
	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0
	}
}
