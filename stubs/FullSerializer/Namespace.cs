// Stand-in for the FullSerializer namespace (FullSerializer library, not available here): only imported by src/.
namespace FullSerializer
{
	internal static class NamespacePlaceholder
	{
	}
}
