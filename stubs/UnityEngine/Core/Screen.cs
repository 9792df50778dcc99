// Stand-in for UnityEngine.Screen and UnityEngine.QualitySettings (Unity engine, not available here): a fixed 1920x1080 screen at quality level 0.
namespace UnityEngine {
	public static class Screen {
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class QualitySettings {
		public static int GetQualityLevel() { return 0; }
	}
}
