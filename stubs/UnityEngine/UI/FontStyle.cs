// Stand-in for UnityEngine.FontStyle (Unity engine, not available here).
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal, Bold, Italic, BoldAndItalic
	}
}
