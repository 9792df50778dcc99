/*
 * Draws, every frame, the edges and the world-space corner normals of a chosen range of triangles
 * as debug lines. It works on a private copy of the mesh, so recalculating its normals leaves the
 * asset untouched.
 */
using UnityEngine;

public class WhaleModelDebug : MonoBehaviour {

    public SkinnedMeshRenderer meshFilter;

    public int minT;
    public int maxT = 10;

    public Color[] c = new[]
    {
        Color.red,
        Color.yellow,
        Color.blue,
        Color.white,
        Color.green,
        Color.magenta,
        Color.cyan,
        Color.black
    };

    void Start () {
        meshFilter.sharedMesh = Instantiate(meshFilter.sharedMesh);
        var mesh = meshFilter.sharedMesh;
        mesh.RecalculateNormals();
	}

    void Update()
    {
        var mesh = meshFilter.sharedMesh;

        // Covers triangles minT up to maxT - 1, clamped to the mesh; j steps over the index array
        // three at a time.
        for (int j = Mathf.Max(0, (minT * 3)); j < Mathf.Min(maxT*3, mesh.triangles.Length); j += 3)
        {
            for (int k = 0; k < 3; k++)
            {
                // The colour is picked from the index offset j, not from the triangle number.
                var color = c[j % c.Length];

                var i0 = mesh.triangles[j + k];
                var p0 = meshFilter.transform.TransformPoint(mesh.vertices[i0]);
                var normals0 = meshFilter.transform.TransformDirection(mesh.normals[i0]);
                var n0 = normals0.normalized;

                Debug.DrawRay(p0, n0 * 0.2f, color);

                var i1 = mesh.triangles[j + (k + 1) % 3];
                var p1 = meshFilter.transform.TransformPoint(mesh.vertices[i1]);
                var normals1 = meshFilter.transform.TransformDirection(mesh.normals[i1]);
                var n1 = normals1.normalized;

                Debug.DrawLine(p0, p1, color);
            }
        }
    }
}
