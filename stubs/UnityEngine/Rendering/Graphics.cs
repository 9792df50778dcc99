// Stand-in for UnityEngine.Graphics (Unity engine, not available here): blits do nothing, as nothing is drawn.
namespace UnityEngine {
	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}
}
