// Stand-in for UnityEngine.HorizontalWrapMode (Unity engine, not available here).
namespace UnityEngine
{
	public enum HorizontalWrapMode
	{
		Wrap, Overflow
	}
}
