// Stand-in for Unity's UnityEngine.Mesh: vertex data in memory; nothing is drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];

		public Vector3[] normals { get; set; } = new Vector3[0];

		public Vector2[] uv { get; set; } = new Vector2[0];

		public Color[] colors { get; set; } = new Color[0];

		public int[] triangles { get; set; } = new int[0];

		public int subMeshCount { get; set; } = 1;

		public Bounds bounds { get; set; }

		public int[] GetTriangles(int submesh)
		{
			return triangles;
		}

		public void SetTriangles(int[] tris, int submesh)
		{
			triangles = tris;
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}
}
