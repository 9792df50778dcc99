// Stand-in for UnityEngine.MeshFilter (Unity engine, not available here): holds a mesh.
namespace UnityEngine {
	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}
}
