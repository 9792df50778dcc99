// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro, not available here): text on a UI canvas.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
