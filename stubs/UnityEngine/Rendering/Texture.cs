// Stand-in for UnityEngine.Texture (Unity engine, not available here): a texture's size, no pixels on a GPU.
namespace UnityEngine {
	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
}
