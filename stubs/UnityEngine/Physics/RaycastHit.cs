// Stand-in for UnityEngine.RaycastHit (Unity engine, not available here): what Physics.Raycast reports.
namespace UnityEngine {
	public struct RaycastHit {
		public Collider collider;
		public float distance;
		public Vector3 normal;
		public Vector3 point;
	}
}
