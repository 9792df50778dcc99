// Stand-in for UnityEngine.Debug (Unity engine, not available here): logs to standard output (errors to standard error); drawing is a no-op.
using System;

namespace UnityEngine {
	public static class Debug {
		/// <summary>
		/// Always false in this stub; in Unity it is true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine(Text(message)); }
		public static void LogError(object message, Object context) { Console.Error.WriteLine(Text(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
