// Stand-in for UnityEngine.TextAnchor (Unity engine, not available here): where text sits in its rectangle.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}
}
