// Stand-in for Unity's UnityEngine.MeshFilter: holds its mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }

		public Mesh sharedMesh
		{
			get { return mesh; }
			set { mesh = value; }
		}
	}
}
