// Stand-in for UnityEngine.UICharInfo (Unity engine, not available here): where a laid-out character starts.
namespace UnityEngine
{
	public struct UICharInfo
	{
		public Vector2 cursorPos;
	}
}
