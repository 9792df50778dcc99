// Stand-in for TMPro.TextMeshPro (TextMesh Pro, not available here): text placed in the 3D world.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
	}
}
