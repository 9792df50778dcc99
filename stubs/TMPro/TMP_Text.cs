// Stand-in for TMPro.TMP_Text (TextMesh Pro, not available here): holds the text and its settings; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		public string text = string.Empty;
		public float fontSize = 36;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
	}
}
