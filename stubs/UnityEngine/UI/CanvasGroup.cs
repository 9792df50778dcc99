// Stand-in for UnityEngine.CanvasGroup (Unity UI, not available here): the alpha of a group of UI objects.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
	}
}
