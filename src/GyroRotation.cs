/*
 * Each frame sets this object's world rotation to a fixed offset plus the target's Euler angles
 * scaled per axis by targetMask, or the offset alone without a target.
 */
using UnityEngine;

public class GyroRotation : MonoBehaviour {

	[SerializeField]
	Vector3 rotation;

	[SerializeField]
	Transform targetTransform;

	[SerializeField]
	bool global = true;

	[SerializeField]
	Vector3 targetMask = Vector3.one;

	void Update() {
		Vector3 targetRotation = (targetTransform == null ? Vector3.zero : targetTransform.eulerAngles);

		transform.eulerAngles = rotation + Vector3.Scale(targetRotation, targetMask);
	}
}
