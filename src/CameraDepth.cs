/*
 * Each LateUpdate samples the wave height at the target into the static Depth; a Depth of zero or
 * below counts as above water. In play mode, a change from the previous frame raises
 * OnCameraEmerge or OnCameraSubmerge. Start raises OnCameraSubmerge once regardless of depth.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[ExecuteInEditMode]
public class CameraDepth : MonoBehaviour {
	[SerializeField] private Transform target;
	public static float Depth { get; private set; }
	public static bool IsAboveWater { get; private set; }
	public static bool WasAboveWater { get; private set; }
	public static event Action OnCameraSubmerge;
	public static event Action OnCameraEmerge;
	[ReadOnly]
	public float debugDepth;

	private void Start() {
		if (OnCameraSubmerge != null)
			OnCameraSubmerge();
	}

	void LateUpdate() {
		WasAboveWater = IsAboveWater;
		Depth = WaterSurfaceController.GetWaveHeightAt(target.position, 0);

		debugDepth = Depth;

		IsAboveWater = Depth <= 0;

		if (Application.isPlaying && IsAboveWater != WasAboveWater) {
			if (IsAboveWater) {
				if (OnCameraEmerge != null) OnCameraEmerge();
			} else {
				if (OnCameraSubmerge != null) OnCameraSubmerge();
			}
		}
	}
}
