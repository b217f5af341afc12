// Stand-in for Unity's UnityEngine.MeshFilter: holds its mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
