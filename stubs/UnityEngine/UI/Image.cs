// Stand-in for UnityEngine.UI.Image (Unity UI, not available here): holds a sprite and a colour.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}
}
