// Stand-in for UnityEngine.UILineInfo (Unity engine, not available here): a laid-out line.
namespace UnityEngine
{
	public struct UILineInfo
	{
		public int startCharIdx;
		public float height;
	}
}
