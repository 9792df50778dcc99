// Stand-in for UnityEngine.Material (Unity engine, not available here): a shader plus named properties kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Properties are kept by name with no link to the shader, so a property never set reads as
	/// default (clear black or 0), where Unity gives the shader's default value.
	/// </summary>
	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader;

		public Material(Shader shader) {
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source) {
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			matrices = new Dictionary<string, Matrix4x4>(source.matrices);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public void SetColor(string name, Color value) { colors[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { matrices[name] = value; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }

		public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : default(Color); }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0; }
	}
}
