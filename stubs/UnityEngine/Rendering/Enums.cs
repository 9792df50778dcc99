// Stand-in for Unity engine enums of rendering (Unity engine, not available here): FogMode, DepthTextureMode, FilterMode, TextureFormat, RenderTextureFormat, MonoOrStereoscopicEye.
namespace UnityEngine {
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public enum DepthTextureMode { None = 0, Depth = 1 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureFormat { ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0 }

	public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }
}
