/*
 * Empty component: Start and Update do nothing.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour {
	void Start() {
	}

	void Update () {
		
	}
}
