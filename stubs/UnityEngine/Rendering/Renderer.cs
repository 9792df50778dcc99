// Stand-in for UnityEngine.Renderer (Unity engine, not available here): holds materials and a property block; draws nothing.
namespace UnityEngine {
	public class Renderer : Component {
		Material instance;
		MaterialPropertyBlock block;

		public Material sharedMaterial;

		/// <summary>This renderer's own copy of the shared material, made on first use (as Unity does in play).</summary>
		public Material material {
			get {
				if (instance == null || instance != sharedMaterial) {
					instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					sharedMaterial = instance;
				}
				return instance;
			}
			set { sharedMaterial = instance = value; }
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest) {
			dest.CopyFrom(block);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) {
			if (properties == null) { block = null; return; }
			if (block == null) block = new MaterialPropertyBlock();
			block.CopyFrom(properties);
		}
	}
}
