// Stand-in for UnityEngine.BoneWeight (Unity engine, not available here): a vertex's skinning weights, only copied around.
namespace UnityEngine {
	public struct BoneWeight {
	}
}
