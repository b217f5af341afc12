// Stand-in for Unity's UnityEngine.MeshRenderer: a renderer holding its values.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
