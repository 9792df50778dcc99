// Stand-in for UnityEngine.UI.MaskableGraphic (Unity UI, not available here): a Graphic that a mask could clip.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
