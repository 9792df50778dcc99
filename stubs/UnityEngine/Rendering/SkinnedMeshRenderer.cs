// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine, not available here): holds its mesh and blend shape weights.
using System.Collections.Generic;

namespace UnityEngine {
	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

		public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
	}
}
