// Stand-in for the Standard Assets' MeshCombineUtility: merges meshes into one, each moved by its own
// matrix. Only triangle lists are built; strips are a drawing optimisation, and nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uv = new List<Vector2>();
        var triangles = new List<int>();
        foreach (var combine in combines)
        {
            if (combine.mesh == null) continue;
            Mesh mesh = combine.mesh;
            int offset = vertices.Count;
            int count = mesh.vertices.Length;
            // Normals follow the inverse transpose, so that they stay square to scaled surfaces.
            Matrix4x4 inverse = combine.transform.inverse;
            for (int i = 0; i < count; i++)
            {
                vertices.Add(combine.transform.MultiplyPoint(mesh.vertices[i]));
                Vector3 n = i < mesh.normals.Length ? mesh.normals[i] : Vector3.zero;
                normals.Add(new Vector3(
                    inverse[0, 0] * n.x + inverse[1, 0] * n.y + inverse[2, 0] * n.z,
                    inverse[0, 1] * n.x + inverse[1, 1] * n.y + inverse[2, 1] * n.z,
                    inverse[0, 2] * n.x + inverse[1, 2] * n.y + inverse[2, 2] * n.z).normalized);
                uv.Add(i < mesh.uv.Length ? mesh.uv[i] : Vector2.zero);
            }
            foreach (int index in mesh.GetTriangles(combine.subMeshIndex))
            {
                triangles.Add(index + offset);
            }
        }
        var result = new Mesh();
        result.name = "Combined Mesh";
        result.vertices = vertices.ToArray();
        result.normals = normals.ToArray();
        result.uv = uv.ToArray();
        result.triangles = triangles.ToArray();
        result.RecalculateBounds();
        return result;
    }
}
