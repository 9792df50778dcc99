// Stand-in for UnityEngine.TextMesh (Unity engine, not available here): 3D text settings; drawn by its MeshRenderer, i.e. not at all.
namespace UnityEngine
{
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public Color color = Color.white;
	}
}
