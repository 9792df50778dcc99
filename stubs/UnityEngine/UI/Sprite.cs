// Stand-in for UnityEngine.Sprite (Unity engine, not available here): an image asset with no pixels.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
