// Stand-in for UnityEngine.TerrainCollider (Unity engine, not available here): a flat placeholder terrain, an axis-aligned box of `size` whose corner is at the transform's position (as a Unity terrain's origin is).
namespace UnityEngine {
	public class TerrainCollider : Collider {
		/// <summary>Terrain extent (width, height, length); zero means no box.</summary>
		public Vector3 size = Vector3.zero;

		internal override bool GetBox(out Vector3 min, out Vector3 max) {
			if (size == Vector3.zero) { min = max = Vector3.zero; return false; }
			return Physics.BoxFrom(transform, size / 2, size, out min, out max);
		}
	}
}
