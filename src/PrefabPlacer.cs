/*
 * Each frame, walks a square grid of cells around this object. For each cell it jitters a sample
 * point with noise and keeps only cells that pass a noise threshold and a checkerboard test. It
 * raycasts down to place a prefab, which it records by cell index. Cells that leave the square, or
 * no longer qualify, have their prefab destroyed. Placement depends only on the cell index, so a
 * cell that re-enters the square gets the same choice.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orients then places prefab instances on sea floor colliders, given a supplied mask
/// </summary>
public class PrefabPlacer : MonoBehaviour { 
	public enum RotationMode { Identity, Normal, RandomRotatedAroundNormal, Random }

	public GameObject prefab;
	public LayerMask raycastMask;
	public float raycastRange = 100;
	public float gridCellSize = 5;
	public float generationRadius = 31;
	public float rockPlacementChance = 0.7f;
	public bool showDebugRays;
	public RotationMode orientation;

	private float perlinFactor1 = 11.23456f;
	private float perlinFactor2 = 111.23456f;
	public float perlinPlacementFactor = 174.23456f;

	/// <summary>
	/// Keyed by integer cell index. A null value marks a cell that was hit but had no prefab, so it
	/// is not raycast again.
	/// </summary>
	private Dictionary<Vector2, GameObject> placedPrefabs = new Dictionary<Vector2, GameObject>();

	float RoundTo(float f, float radix)
	{
		return Mathf.Round(f / radix) * radix;
	}

	/// <summary>
	/// Nearest whole cell index, e.g. f = 12, radix = 5 gives 2.4, which rounds to 2.
	/// </summary>
	int Index(float f, float radix)
	{
		return Mathf.RoundToInt(f / radix);
	}

	float PerlinNoiseFunc2(Vector2 i)
	{
		return Mathf.PerlinNoise(i.x * i.y * perlinPlacementFactor, 0);
	}

	/// <summary>
	/// Maps Unity Perlin noise from about 0..1 to about -1..1, which is used as a jitter measured
	/// in cells.
	/// </summary>
	float PerlinNoiseFunc(Vector2 i)
	{
		i += new Vector2(2.3f, 7.4f);
		return Mathf.PerlinNoise(
			Mathf.Sin(Mathf.Pow((245.3452f + i.x) + 40 * i.y, 1.342f) * perlinFactor1 * i.x * i.y + .11f),
			Mathf.Pow((255.2923f + i.x) - 4 * i.y, 2.4562f) * perlinFactor2
		) * 2 - 1;
	}

	void Update()
	{
		// Starts out holding every placed cell. Cells visited below that still qualify are taken
		// out, so only cells outside the square or no longer qualifying remain to be destroyed.
		HashSet<Vector2> toRemove = new HashSet<Vector2>(placedPrefabs.Keys);

		for (float xIndex = -generationRadius; xIndex < generationRadius; xIndex += gridCellSize) {
			for (float zIndex = -generationRadius; zIndex < generationRadius; zIndex += gridCellSize) {
				// Offset point by perlin noise
				Vector2 i = new Vector2(
					Index(transform.position.x + xIndex, gridCellSize),
					Index(transform.position.z + zIndex, gridCellSize));

				// Cell index plus jitter, scaled to world units. For example i = (2,3) with
				// jitters 0.5 and -0.2 and a cell size of 5 gives (12.5, 0, 14).
				Vector3 perlinPosition = new Vector3(
					i.x + PerlinNoiseFunc(i),
					0,
					i.y + PerlinNoiseFunc(i + Vector2.one)
				) * gridCellSize;

				if (showDebugRays) {
					Debug.DrawRay(perlinPosition + Vector3.up * raycastRange, Vector3.down * raycastRange * 2, Color.red);
				}

				RaycastHit hit;

				// The parity test gives a checkerboard. With float %, a negative odd sum gives -1,
				// so those cells are skipped too.
				bool shouldPlace = PerlinNoiseFunc2(i) < rockPlacementChance && (i.x + i.y) % 2 == 0;

				// The ray starts raycastRange above y = 0 and runs twice that distance down. A
				// miss adds no entry, so the cell is tried again next frame.
				if (shouldPlace && !placedPrefabs.ContainsKey(i) &&
					    Physics.Raycast(perlinPosition + Vector3.up * raycastRange, Vector3.down, out hit, raycastRange * 2, raycastMask.value)) {
					if (showDebugRays) {
						Debug.DrawRay(hit.point, hit.normal * 3, Color.green);
					}

					if (prefab != null) {
						// Spawn prefab at ray hit point
						GameObject placed = Instantiate(prefab);
						IPlacable placableScript = placed.GetComponent<IPlacable>();

						placed.transform.position = hit.point;

						if (orientation == RotationMode.Normal) {
							placed.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
						} else if (orientation == RotationMode.RandomRotatedAroundNormal) {
							placed.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
							placed.transform.Rotate(Vector3.up, Random.Range(0, 360), Space.Self);
						} else if (orientation == RotationMode.Random) {
							placed.transform.rotation = Random.rotationUniform;
						}

						if (placableScript != null) {
							// Seed from the cell index, so a cell gets the same seed on every
							// spawn. For example, i = (1,1) gives 43·361 + 3472357 = 3487880.
							placableScript.OnPlaced((int)((i.x + 42) * i.x * i.y * (i.y * 361) + 3472357));
						}

						placedPrefabs[i] = placed;
					} else {
						placedPrefabs[i] = null;
					}
				}

				// Already-placed cells that still qualify, or that were never placed, are kept out
				// of the removal set.
				if (!shouldPlace && placedPrefabs.ContainsKey(i)) {
					toRemove.Add(i);
				} else {
					toRemove.Remove(i);
				}
			}
		}

		// Remove Prefabs
		foreach (Vector2 i in toRemove) {
			// Null entries have nothing to destroy but are still removed from the map.
			if (placedPrefabs[i] != null) {
				GameObject.Destroy(placedPrefabs[i]);
			}

			placedPrefabs.Remove(i);
		}
	}
}
