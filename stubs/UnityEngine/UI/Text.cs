// Stand-in for UnityEngine.UI.Text (Unity UI, not available here): holds the text and its settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle = FontStyle.Normal;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public float lineSpacing = 1;
		public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;
		public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
	}
}
