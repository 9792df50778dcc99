// Stand-in for UnityEngine.Application (Unity engine, not available here): always a playing, non-editor build.
namespace UnityEngine {
	public static class Application {
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
	}
}
