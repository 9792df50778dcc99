// Stand-in for UnityEngine.RectTransform (Unity engine, not available here): a UI Transform; anchoredPosition is the local x/y, rect comes from sizeDelta and pivot.
namespace UnityEngine {
	public class RectTransform : Transform {
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);

		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect {
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
			else sizeDelta = new Vector2(sizeDelta.x, size);
		}
	}
}
