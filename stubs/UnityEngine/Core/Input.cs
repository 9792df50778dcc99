// Stand-in for UnityEngine.Input (Unity engine, not available here): keys that the host or a test presses for one frame.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();

		/// <summary>The keys are held during the next RunFrame (GetKey and GetKeyDown true).</summary>
		public static void PressForFrame(params KeyCode[] keys) {
			foreach (var k in keys) pending.Add(k);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key); }

		internal static void BeginFrame() {
			held = pending;
			pending = new HashSet<KeyCode>();
		}

		internal static void EndFrame() {
			held = new HashSet<KeyCode>();
		}

		internal static void Reset() {
			pending = new HashSet<KeyCode>();
			held = new HashSet<KeyCode>();
		}
	}
}
