/*
 * Editor context-menu tools that swap the mesh shown by a skinned renderer or a mesh filter
 * between the source mesh, a rebuilt copy of it and a flat-shaded version. LowPolyfy gives every
 * triangle corner its own vertex, so each face carries a single normal, worked out under the
 * renderer's lossy scale; it stores that normal in the vertex colour as well. CopyMesh rebuilds
 * geometry, UVs, submeshes, skinning and colours, and recomputes normals rather than copying them.
 * Results are assigned as shared meshes.
 */
using System.Linq;
using UnityEngine;

public class WhaleMeshFixer : MonoBehaviour {

    [SerializeField]
    private Mesh whaleMesh; 

    [SerializeField]
    private SkinnedMeshRenderer meshRenderer;

    [SerializeField]
    private MeshFilter meshFilter;


    [ContextMenu("Low Polyfy")]
    private void LowPolyfy()
    {
        // The skinned renderer wins when both are set; the filter is used only when no renderer is
        // assigned, and then it must be set.
        if (meshRenderer != null)
        {
            var newMesh = LowPolyfy(whaleMesh, meshRenderer.transform.lossyScale);
            meshRenderer.sharedMesh = newMesh; 
        }
        else
        {
            var newMesh = LowPolyfy(whaleMesh, meshFilter.transform.lossyScale);
            meshFilter.sharedMesh = newMesh;
        }
    }

    [ContextMenu ("Copy Mesh")]
    private void CopyWhaleMesh()
    {
        var newMesh = CopyMesh(whaleMesh);


        if (meshRenderer != null)
            meshRenderer.sharedMesh = newMesh;

        if (meshFilter != null)
            meshFilter.sharedMesh = newMesh;
    }

    [ContextMenu ("Set To Original Mesh")]
    private void SetOriginalmesh()
    {
        if (meshRenderer != null)
            meshRenderer.sharedMesh = whaleMesh;

        if (meshFilter != null)
        {
            meshFilter.sharedMesh = whaleMesh;
        }
    }

    /// <summary>
    /// Normals are recalculated from the copied triangles, so they come out smoothed across shared
    /// vertices rather than matching the source's own normals.
    /// </summary>
    public static Mesh CopyMesh(Mesh s)
    {
        Mesh m = new Mesh();

        m.vertices = s.vertices;

        m.uv = s.uv;
        m.uv2 = s.uv2;
        m.uv3 = s.uv3;
        m.uv4 = s.uv4;

        // The submesh count has to be set before SetIndices can address each submesh index.
        m.subMeshCount = s.subMeshCount;
        for (int i = 0; i < s.subMeshCount; i++)
            m.SetIndices(s.GetIndices(i), s.GetTopology(i), i);

        m.boneWeights = s.boneWeights;
        m.bindposes = s.bindposes;

        m.colors = s.colors; 

        m.RecalculateBounds ();
        m.RecalculateNormals();
        return m;
    }

    /// <summary>
    /// Needs triangle topology in every submesh, since corners are read three at a time, and a UV
    /// for every referenced vertex. Each index becomes its own vertex, so a submesh with 36 indices
    /// gains 36 vertices and 12 unshared faces.
    /// </summary>
    public static Mesh LowPolyfy(Mesh s, Vector3 lossyScale)
    {
        Mesh m = new Mesh();

        m.subMeshCount = s.subMeshCount;
        for (int i = 0; i < s.subMeshCount; i++)
        {
            var indices = s.GetIndices(i);
            // Each submesh's vertices follow those of the submeshes before it.
            int offset = m.vertexCount;

            Debug.Log("Creating low poly mesh: " + indices.Length + " indices, " + s.vertexCount + " verts");

            var Vertices = new Vector3[indices.Length];
            var Triangles = new int[indices.Length];
            var Colors = new Color[indices.Length];
            var BoneWeights = new BoneWeight[indices.Length];
            var Normals = new Vector3[indices.Length];
            var UVs = new Vector2[indices.Length];

            for (var j = 0; j < indices.Length; j += 3)
            {
                UVs[j] = s.uv[indices[j]];
                UVs[j + 1] = s.uv[indices[j + 1]];
                UVs[j + 2] = s.uv[indices[j + 2]];

                // Without source bone weights, the entries stay at their default value.
                if (s.boneWeights.Length > 0)
                {
                    BoneWeights[j] = s.boneWeights[indices[j]];
                    BoneWeights[j + 1] = s.boneWeights[indices[j + 1]];
                    BoneWeights[j + 2] = s.boneWeights[indices[j + 2]];
                }

                Vertices[j] = s.vertices[indices[j]];
                Vertices[j + 1] = s.vertices[indices[j + 1]];
                Vertices[j + 2] = s.vertices[indices[j + 2]];

                // Corners are numbered in order after the earlier submeshes, e.g. the second
                // submesh starting at offset 36 uses 36, 37, 38 and so on.
                Triangles[j] = offset + j;
                Triangles[j + 1] = offset + j + 1;
                Triangles[j + 2] = offset + j + 2;


                // Worked out on the shape as it appears in the world under the renderer's lossy
                // scale, then scaled back, so the normal is stored in object space as the renderer
                // expects.
                var point = Vector3.Scale(Vertices[j], lossyScale);
                var point1 = Vector3.Scale(Vertices[j + 1], lossyScale);
                var point2 = Vector3.Scale(Vertices[j + 2], lossyScale);

                var normal =
                    Vector3.Scale(Vector3.Cross(Vector3.Normalize(point - point1), Vector3.Normalize(point - point2)), lossyScale).normalized;

                Normals[j] = normal;
                Normals[j + 1] = normal;
                Normals[j + 2] = normal;

                // Normal components range from -1 to 1 and are stored unclamped as red, green and
                // blue.
                var color = new Color(normal.x, normal.y, normal.z);

                Colors[j] = color;
                Colors[j + 1] = color;
                Colors[j + 2] = color;
            }

            // Appended to the data of the submeshes before.
            m.vertices = m.vertices.Concat(Vertices).ToArray();
            m.normals = m.normals.Concat(Normals).ToArray();
            m.SetIndices(Triangles, MeshTopology.Triangles, i);
            m.boneWeights = m.boneWeights.Concat(BoneWeights).ToArray();
            m.bindposes = s.bindposes;
            m.uv = m.uv.Concat(UVs).ToArray();
            m.colors = m.colors.Concat(Colors).ToArray();

            Debug.Log("New Mesh: " + Triangles.Length + " indices, " + m.vertexCount + " verts");
        }

        m.RecalculateBounds();
        return m;
    }


    /// <summary>
    /// Divides component by component; a zero divisor component gives infinity or NaN under float
    /// rules.
    /// </summary>
    public static Vector3 Divide(Vector3 divisee, Vector3 divisor)
    {
        return new Vector3(divisee.x / divisor.x, divisee.y / divisor.y, divisee.z / divisor.z);
    }
}
