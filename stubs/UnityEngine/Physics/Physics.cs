// Stand-in for UnityEngine.Physics (Unity engine, not available here): the fixed-step integration of every Rigidbody and ray / sphere queries against axis-aligned boxes.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Physics {
		internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal const float maxAngularVelocity = 7;
		const int DefaultRaycastLayers = ~(1 << 2);
		const int AllLayers = ~0;

		/// <summary>Advances every awake Rigidbody of an active object by step seconds (PlayerLoop.PhysicsStep).</summary>
		public static void Simulate(float step) {
			foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(step);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var hit in Cast(origin, direction, maxDistance, layerMask)) {
				if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
			}
			return found;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) {
			return Cast(origin, direction, maxDistance, DefaultRaycastLayers).ToArray();
		}

		/// <summary>The colliders whose object's position lies within radius of position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			var result = new List<Collider>();
			foreach (var c in Live(AllLayers)) {
				if ((c.transform.position - position).sqrMagnitude <= radius * radius) result.Add(c);
			}
			return result.ToArray();
		}

		static List<Collider> Live(int layerMask) {
			var result = new List<Collider>();
			foreach (var c in Object.FindObjectsOfType<Collider>()) {
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) result.Add(c);
			}
			return result;
		}

		/// <summary>One hit per box the ray enters within maxDistance (rays starting inside a box miss it).</summary>
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			float len = direction.magnitude;
			if (len < 1e-12f) return hits;
			Vector3 d = direction / len;
			foreach (var c in Live(layerMask)) {
				Vector3 min, max;
				if (!c.GetBox(out min, out max)) continue;
				float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					float o = origin[i], di = d[i];
					if (System.Math.Abs(di) < 1e-12f) {
						if (o < min[i] || o > max[i]) miss = true;
						continue;
					}
					float t1 = (min[i] - o) / di, t2 = (max[i] - o) / di;
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tEnter) { tEnter = t1; axis = i; }
					if (t2 < tExit) tExit = t2;
					if (tEnter > tExit) miss = true;
				}
				if (miss || axis < 0 || tEnter < 0 || tEnter > maxDistance) continue;
				float sign = d[axis] > 0 ? -1 : 1;
				Vector3 normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
				hits.Add(new RaycastHit { collider = c, distance = tEnter, point = origin + d * tEnter, normal = normal });
			}
			return hits;
		}

		/// <summary>World box of a collider: centre at position + offset*scale, extent size*|lossyScale|, rotation ignored.</summary>
		internal static bool BoxFrom(Transform t, Vector3 offset, Vector3 size, out Vector3 min, out Vector3 max) {
			Vector3 s = t.lossyScale;
			Vector3 scale = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z));
			Vector3 c = t.position + Vector3.Scale(offset, s);
			Vector3 half = Vector3.Scale(size, scale) / 2;
			min = c - half;
			max = c + half;
			return true;
		}
	}
}
