// Stand-in for UnityEngine.UI.RawImage (Unity UI, not available here): holds a texture and a colour.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}
}
