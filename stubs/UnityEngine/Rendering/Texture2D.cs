// Stand-in for UnityEngine.Texture2D (Unity engine, not available here): a pixel array held in memory.
namespace UnityEngine {
	public class Texture2D : Texture {
		Color32[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
			base.width = width;
			base.height = height;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }

		public void Apply() { }
	}
}
