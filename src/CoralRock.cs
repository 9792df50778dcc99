/*
 * Covers this object's own collider with coral prefabs, reproducibly from a seed. OnPlaced defers
 * the work by one frame through a coroutine. PlaceCorals then destroys the existing children and
 * casts number rays from random points on the upper half of a 20-unit sphere toward the centre. At
 * each hit on this collider it spawns a random prefab aligned to the surface normal, with random
 * scale and spin.
 */
using UnityEngine;
using System.Collections;

public class CoralRock : MonoBehaviour, IPlacable {
	public CoralData coralData;

	public int editorSeed = 0;

	public int number = 200;
	public float minScale = 0.6f;
	public float maxScale = 1.4f;

	public void OnPlaced(int seed) {
		this.StartCoroutine(this.WaitOneFrameAndPlaceCoral(seed));
	}

	IEnumerator WaitOneFrameAndPlaceCoral(int seed) {
		yield return null;
		this.PlaceCorals(seed);
	}
	void PlaceCorals (int seed) {
		// The global random state is saved and restored, so seeding here does not change random
		// sequences used elsewhere.
		var state = UnityEngine.Random.state;
		UnityEngine.Random.InitState(seed);
		var transforms = new System.Collections.Generic.List<Transform>(this.GetComponentsInChildren<Transform>());
		foreach (Transform item in transforms) {
			// A grandchild is already gone with its parent.
			if (item != null && item != this.transform) {
				DestroyImmediate(item.gameObject);
			}
		}

		Collider collider = GetComponent<Collider>();

		for (int i = 0; i < this.number; i++) {
			Vector3 randomDir = UnityEngine.Random.onUnitSphere * 20f;
			// Flipping y keeps every ray origin at or above the centre.
			randomDir.y = Mathf.Abs(randomDir.y);
			// The ray length equals the sphere radius, so each ray stops at the object's centre.
			RaycastHit[] hits = Physics.RaycastAll(this.transform.position + randomDir, -randomDir, 20f);
			
			// One ray can hit the collider more than once, and each hit gets a coral.
			for (int j = 0; j < hits.Length; j++) {
				RaycastHit hit = hits[j];
		
				if (hit.collider == collider) {
					Debug.DrawRay(hit.point, hit.normal, Color.white, 0.5f);
					GameObject prefab = this.coralData.coralPrefabs[UnityEngine.Random.Range(0, this.coralData.coralPrefabs.Length)];
					var x = GameObject.Instantiate(prefab);
		
					x.transform.SetParent(this.transform);
					x.transform.up = hit.normal;
					x.transform.localScale = UnityEngine.Random.Range(this.minScale, this.maxScale) * Vector3.one;
					// Integer Random.Range excludes its upper bound, giving whole degrees from 0
					// to 359.
					x.transform.Rotate(Vector3.up, UnityEngine.Random.Range(0, 360), Space.Self);
					x.transform.position = hit.point;
				}
			}
			Debug.DrawRay(this.transform.position + randomDir, -randomDir, Color.red, 0.5f);
		}
		UnityEngine.Random.state = state;
	}
}
