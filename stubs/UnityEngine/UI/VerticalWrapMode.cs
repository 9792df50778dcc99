// Stand-in for UnityEngine.VerticalWrapMode (Unity engine, not available here).
namespace UnityEngine
{
	public enum VerticalWrapMode
	{
		Truncate, Overflow
	}
}
