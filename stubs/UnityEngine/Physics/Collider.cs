// Stand-in for UnityEngine.Collider (Unity engine, not available here): the base of the colliders Physics queries.
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;

		/// <summary>The world axis-aligned box this collider stands for, or false when it has none.</summary>
		internal virtual bool GetBox(out Vector3 min, out Vector3 max) {
			min = max = Vector3.zero;
			return false;
		}
	}
}
