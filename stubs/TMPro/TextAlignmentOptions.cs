// Stand-in for TMPro.TextAlignmentOptions (TextMesh Pro, not available here): where text sits in its rectangle.
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft, Center
	}
}
