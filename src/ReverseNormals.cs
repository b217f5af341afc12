/*
 * Turns a mesh inside out at Start so it renders from the inside. It negates every normal and
 * swaps the first two indices of each triangle in every submesh, which reverses the winding order.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour {
    void Start() {
        MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
        if (filter != null) {
            // Reading MeshFilter.mesh gives this object its own mesh instance, so the shared asset
            // is not altered.
            Mesh mesh = filter.mesh;

            // Reverse Normals
            Vector3[] normals = mesh.normals;
            for (int i = 0; i < normals.Length; i++)
                normals[i] = -normals[i];
            mesh.normals = normals;

            // Reverse Triangles.
            for (int m = 0; m < mesh.subMeshCount; m++) {
                int[] triangles = mesh.GetTriangles(m);
                // Example: triangle (4, 7, 9) becomes (7, 4, 9).
                for (int i = 0; i < triangles.Length; i += 3) {
                    int temp = triangles[i];
                    triangles[i] = triangles[i + 1];
                    triangles[i + 1] = temp;
                }
                mesh.SetTriangles(triangles, m);
            }
        }
    }
}
