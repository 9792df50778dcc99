// Stand-in for UnityEngine.Time (Unity engine, not available here): frame and fixed-step timing advanced by PlayerLoop.RunFrame.
namespace UnityEngine {
	public static class Time {
		internal static double timeDouble, fixedTimeDouble;
		internal static long fixedStepCount;
		static float _deltaTime = 0.02f;
		internal static bool inFixedStep;

		/// <summary>Scaled frame time; inside FixedUpdate it is fixedDeltaTime, as in Unity.</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float unscaledDeltaTime { get; private set; } = 0.02f;
		public static float smoothDeltaTime { get; private set; } = 0.02f;
		public static float time { get { return (float)(inFixedStep ? fixedTimeDouble : timeDouble); } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float unscaled) {
			frameCount++;
			unscaledDeltaTime = unscaled;
			// Not capped here, while Unity limits deltaTime to Time.maximumDeltaTime, a third of a
			// second by default.
			_deltaTime = unscaled * timeScale;
			timeDouble += _deltaTime;
			smoothDeltaTime = frameCount == 1 ? _deltaTime : smoothDeltaTime + (_deltaTime - smoothDeltaTime) * 0.2f;
		}

		internal static void Reset() {
			timeDouble = fixedTimeDouble = 0;
			fixedStepCount = 0;
			frameCount = 0;
			inFixedStep = false;
			_deltaTime = unscaledDeltaTime = smoothDeltaTime = 0.02f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}
}
