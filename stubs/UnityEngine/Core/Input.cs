// Stand-in for UnityEngine.Input (Unity engine, not available here): keys that the host or a test presses for one frame or holds for several.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static Dictionary<KeyCode, int> framesLeft = new Dictionary<KeyCode, int>();
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		/// <summary>The keys are held during the next RunFrame (GetKey and GetKeyDown true).</summary>
		public static void PressForFrame(params KeyCode[] keys) {
			PressForFrames(1, keys);
		}

		/// <summary>The keys are held during the next frames RunFrames (GetKey), pressed on the first (GetKeyDown) and released after the last.</summary>
		public static void PressForFrames(int frames, params KeyCode[] keys) {
			foreach (var k in keys) {
				pending.Add(k);
				framesLeft[k] = frames;
			}
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void BeginFrame() {
			down = pending;
			pending = new HashSet<KeyCode>();
			held = new HashSet<KeyCode>(framesLeft.Keys);
		}

		internal static void EndFrame() {
			foreach (var k in held)
				if (--framesLeft[k] <= 0) framesLeft.Remove(k);
			held = new HashSet<KeyCode>();
			down = new HashSet<KeyCode>();
		}

		internal static void Reset() {
			framesLeft = new Dictionary<KeyCode, int>();
			pending = new HashSet<KeyCode>();
			held = new HashSet<KeyCode>();
			down = new HashSet<KeyCode>();
		}
	}
}
