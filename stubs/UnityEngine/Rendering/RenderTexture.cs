// Stand-in for UnityEngine.RenderTexture (Unity engine, not available here): a render target's size only.
namespace UnityEngine {
	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}

		public bool Create() { return true; }

		public void Release() { }
	}
}
