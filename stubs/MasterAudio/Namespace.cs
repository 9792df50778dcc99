// Stand-in for the DarkTonic.MasterAudio namespace (Master Audio asset, not available here): only imported by src/.
namespace DarkTonic.MasterAudio
{
	internal static class NamespacePlaceholder
	{
	}
}
