/*
 * Scatters coral prefab instances over colliders on mountainMask by casting seeded random rays out
 * from this object and placing one coral at each hit. Refresh reuses instances already in
 * coralObjects before creating new ones, then destroys the surplus so the list matches what is
 * placed. Update calls it every frame in play mode, but in the editor only when updateEachFrame is
 * set.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[ExecuteInEditMode]
public class CoralSplat : MonoBehaviour {
    public LayerMask mountainMask;
    public CoralData coralData;

    public bool updateEachFrame;
    public int numberOfCorals = 50;
    public int maxRayCasts = 2000;
    public float maxDistance = 50f;
    public int seed = 54721;

    public List<GameObject> coralObjects = new List<GameObject>();
    /// <summary>
    /// Maps a random tilt in degrees (0–179) away from the up axis to the tilt actually used; the
    /// default linear curve leaves it unchanged.
    /// </summary>
    public AnimationCurve angleTransform = AnimationCurve.Linear(0f, 0f, 180f, 180f);
    public float minCoralScale = 0.8f;
    public float maxCoralScale = 1.2f;

    private void Update() {
        if (!Application.isPlaying && !updateEachFrame)
            return;

        Refresh();
    }

    [Button("Force Update")]
    private void Refresh() {
        // Saving and re-seeding the global Random gives the same layout for the same seed on every
        // call; the state is restored at the end so other users of Random keep their sequence.
        var state = Random.state;
        Random.InitState(seed);

        int ray;
        int coral;

        // Stops at whichever limit comes first; misses still use up a ray, so fewer than
        // numberOfCorals may be placed.
        for (ray = 0, coral = 0; ray < maxRayCasts && coral < numberOfCorals; ray++) {
            // Tilts up by the curved angle about the right axis, then spins it by a yaw in
            // −180..179 degrees about up.
            var dir = Quaternion.AngleAxis(Random.Range(-180, 180), transform.up) *
                      Quaternion.AngleAxis(angleTransform.Evaluate(Random.Range(0, 180)), transform.right) *
                      transform.up;
            var ray2 = new Ray(transform.position, dir);
            if (!Physics.Raycast(ray2, out RaycastHit hit, maxDistance, mountainMask.value))
                continue;

            // An index is drawn on every hit, even when an instance is reused, so later draws stay
            // the same for a given seed; needs at least one prefab.
            var prefabIndex = Random.Range(0, coralData.coralPrefabs.Length);
            var prefab = coralData.coralPrefabs[prefabIndex];
            GameObject instance;

            if (coral < coralObjects.Count) {
                instance = coralObjects[coral];
            }
            else {
                instance = Instantiate(prefab);
                coralObjects.Add(instance);
            }

            coral++;
            if (Application.isPlaying)
                Debug.DrawRay(ray2.origin, ray2.direction * hit.distance, new Color(1, 0, 0, 0.3f));
            else
                Debug.DrawRay(ray2.origin, ray2.direction * hit.distance, new Color(1, 0, 0, 0.3f));

            instance.transform.SetParent(transform);
            // Aligning up with the surface normal first makes the following random Rotate spin the
            // coral about that normal.
            instance.transform.up = hit.normal;
            instance.transform.localScale = Random.Range(minCoralScale, maxCoralScale) * Vector3.one;
            instance.transform.Rotate(Vector3.up, Random.Range(0, 360), Space.Self);
            instance.transform.position = hit.point;
        }

        // Surplus instances from an earlier run; DestroyImmediate is used in the editor because
        // Destroy is not allowed outside play mode.
        for (int i = coral; i < coralObjects.Count; i++)
            if (Application.isPlaying)
                Destroy(coralObjects[i]);
            else
                DestroyImmediate(coralObjects[i]);

        coralObjects.RemoveRange(coral, coralObjects.Count - coral);
        Random.state = state;
    }
}
