// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer: a renderer holding its values.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds localBounds { get; set; }
	}
}
