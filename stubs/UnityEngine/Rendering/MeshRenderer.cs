// Stand-in for UnityEngine.MeshRenderer (Unity engine, not available here): a plain Renderer.
namespace UnityEngine {
	public class MeshRenderer : Renderer {
	}
}
