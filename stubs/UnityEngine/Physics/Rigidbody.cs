// Stand-in for UnityEngine.Rigidbody (Unity engine, not available here): a rigid body integrated by Physics.Simulate with a scalar inertia (= mass).
namespace UnityEngine {
	public class Rigidbody : Component {
		float _mass = 1;
		// Accumulated until the next step, in world space: Force sums (divided by mass, times dt),
		// Acceleration sums (times dt), and Impulse / VelocityChange sums already as velocity changes.
		Vector3 force, torque, accel, angAccel, deltaV, deltaW;

		public Vector3 velocity;
		/// <summary>World angular velocity in radians per second.</summary>
		public Vector3 angularVelocity;
		/// <summary>Local offset of the centre of mass from the transform's position.</summary>
		public Vector3 centerOfMass;
		public float drag = 0;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic = false;

		public float mass { get { return _mass; } set { _mass = value > 1e-7f ? value : 1e-7f; } }

		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) {
			switch (mode) {
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: accel += f; break;
				case ForceMode.Impulse: deltaV += f / _mass; break;
				case ForceMode.VelocityChange: deltaV += f; break;
			}
		}

		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) {
			switch (mode) {
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: angAccel += t; break;
				case ForceMode.Impulse: deltaW += t / _mass; break;
				case ForceMode.VelocityChange: deltaW += t; break;
			}
		}

		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) {
			AddForce(transform.rotation * f, mode);
		}

		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) {
			AddTorque(transform.rotation * t, mode);
		}

		public void AddForceAtPosition(Vector3 f, Vector3 point, ForceMode mode = ForceMode.Force) {
			AddForce(f, mode);
			AddTorque(Vector3.Cross(point - worldCenterOfMass, f), mode);
		}

		internal void Step(float dt) {
			if (isKinematic) { ClearForces(); return; }
			velocity += (force / _mass + accel) * dt + deltaV;
			angularVelocity += (torque / _mass + angAccel) * dt + deltaW;
			ClearForces();
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			float w = angularVelocity.magnitude;
			if (w > Physics.maxAngularVelocity) { angularVelocity *= Physics.maxAngularVelocity / w; w = Physics.maxAngularVelocity; }

			// Move the centre of mass by the velocity and turn the body about it.
			Vector3 com = worldCenterOfMass + velocity * dt;
			Quaternion rot = transform.rotation;
			if (w * dt > 1e-9f) rot = Quaternion.Normalize(Quaternion.AngleAxis(w * dt * (180f / Mathf.PI), angularVelocity / w) * rot);
			transform.rotation = rot;
			transform.position = com - rot * centerOfMass;
		}

		void ClearForces() {
			force = torque = accel = angAccel = deltaV = deltaW = Vector3.zero;
		}
	}
}
