// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine, not available here): per-renderer property overrides, only held.
using System.Collections.Generic;

namespace UnityEngine {
	public class MaterialPropertyBlock {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetColor(string name, Color value) { colors[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }

		public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : default(Color); }

		/// <summary>Replaces this block's values with a copy of source's (empty when source is null).</summary>
		internal void CopyFrom(MaterialPropertyBlock source) {
			colors.Clear();
			floats.Clear();
			if (source == null) return;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
		}
	}
}
