// Stand-in for UnityEngine.BoxCollider (Unity engine, not available here): an axis-aligned box (rotation ignored) from position + center and size * lossyScale.
namespace UnityEngine {
	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool GetBox(out Vector3 min, out Vector3 max) {
			return Physics.BoxFrom(transform, center, size, out min, out max);
		}
	}
}
