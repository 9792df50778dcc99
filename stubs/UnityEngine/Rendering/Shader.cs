// Stand-in for UnityEngine.Shader (Unity engine, not available here): a named shader and the global shader values, only held.
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>Global values set with SetGlobalFloat / SetGlobalVector.</summary>
		public static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
		public static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();

		public static Shader Find(string name) {
			Shader s;
			if (!byName.TryGetValue(name, out s) || s == null) {
				s = new Shader();
				s.name = name;
				byName[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name) {
			lock (ids) {
				int id;
				if (!ids.TryGetValue(name, out id)) { id = ids.Count + 1; ids[name] = id; }
				return id;
			}
		}

		public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { globalVectors[name] = value; }
	}
}
