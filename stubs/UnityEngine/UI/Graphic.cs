// Stand-in for UnityEngine.UI.Graphic (Unity UI, not available here): a colour on a RectTransform; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform {
			get {
				RectTransform rect = transform as RectTransform;
				return rect != null ? rect : gameObject.AddComponent<RectTransform>();
			}
		}
	}
}
