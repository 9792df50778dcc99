// Stand-in for UnityEngine.RenderSettings (Unity engine, not available here): the scene's lighting and fog settings, only held.
using UnityEngine.Rendering;

namespace UnityEngine {
	public static class RenderSettings {
		public static Color ambientLight;
		public static AmbientMode ambientMode = AmbientMode.Skybox;
	}
}
