// Stand-in for the DG.Tweening.Plugins and DG.Tweening.Core.Enums namespaces (DOTween asset): only imported by src/.
namespace DG.Tweening.Plugins
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace DG.Tweening.Core.Enums
{
	internal static class NamespacePlaceholder
	{
	}
}
