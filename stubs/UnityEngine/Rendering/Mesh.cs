// Stand-in for UnityEngine.Mesh (Unity engine, not available here): holds vertex arrays and sub-mesh indices; bounds and normals are computed.
using System.Collections.Generic;

namespace UnityEngine {
	public class Mesh : Object {
		readonly List<int[]> subIndices = new List<int[]>();
		readonly List<MeshTopology> subTopology = new List<MeshTopology>();

		/// <summary>
		/// Unlike Unity, whose mesh array properties hand out and take in copies, these are plain
		/// fields, so changing an element changes the mesh at once.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Vector2[] uv3 = new Vector2[0];
		public Vector2[] uv4 = new Vector2[0];
		public Color[] colors = new Color[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		public Bounds bounds;

		public int vertexCount { get { return vertices.Length; } }

		public int subMeshCount {
			get { return subIndices.Count; }
			set {
				while (subIndices.Count < value) { subIndices.Add(new int[0]); subTopology.Add(MeshTopology.Triangles); }
				while (subIndices.Count > value) { subIndices.RemoveAt(subIndices.Count - 1); subTopology.RemoveAt(subTopology.Count - 1); }
			}
		}

		/// <summary>All sub-meshes' triangle indices together.</summary>
		public int[] triangles {
			get {
				var all = new List<int>();
				for (int i = 0; i < subIndices.Count; i++) if (subTopology[i] == MeshTopology.Triangles) all.AddRange(subIndices[i]);
				return all.ToArray();
			}
		}

		public int[] GetIndices(int submesh) { return (int[])subIndices[submesh].Clone(); }

		public MeshTopology GetTopology(int submesh) { return subTopology[submesh]; }

		public void SetIndices(int[] indices, MeshTopology topology, int submesh) {
			// Unlike Unity, which rejects a sub-mesh index past the last and recalculates bounds
			// by default, this stub grows subMeshCount to fit and leaves bounds untouched.
			if (subMeshCount <= submesh) subMeshCount = submesh + 1;
			subIndices[submesh] = (int[])indices.Clone();
			subTopology[submesh] = topology;
		}

		public void RecalculateBounds() {
			if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (var v in vertices) {
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) / 2, max - min);
		}

		/// <summary>Vertex normals as the normalised sum of the adjoining triangles' face normals.</summary>
		public void RecalculateNormals() {
			var n = new Vector3[vertices.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				Vector3 a = vertices[tris[i]], b = vertices[tris[i + 1]], c = vertices[tris[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}
}
