// Stand-in for Unity's UnityEngine.Mesh: vertex data in memory; nothing is drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Vector3[] normals { get; set; } = new Vector3[0];

		public int[] triangles { get; set; } = new int[0];

		public int subMeshCount { get; set; } = 1;

		public int[] GetTriangles(int submesh)
		{
			return triangles;
		}

		public void SetTriangles(int[] tris, int submesh)
		{
			triangles = tris;
		}
	}
}
