// Stand-in for UnityEngine.Canvas (Unity UI, not available here): marks the root of a UI; nothing is drawn.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
