/*
 * Shows toActivate every frame only when CameraDepth.IsAboveWater matches aboveWaterIsEnabled.
 */
using UnityEngine;

public class EnableBasedOnDepth : MonoBehaviour {
    public GameObject toActivate;
    public bool aboveWaterIsEnabled;

    private void Update() {
        toActivate.SetActive(aboveWaterIsEnabled ? CameraDepth.IsAboveWater : !CameraDepth.IsAboveWater);
    }
}
