// Stand-in for UnityEngine.Font (Unity engine, not available here): a font asset holding its material.
namespace UnityEngine
{
	public class Font : Object
	{
		public Material material;
	}
}
