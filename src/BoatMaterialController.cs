/*
 * Switches the shared boat material's "_CutoffBelow" float to 1 when the camera submerges and to 0
 * when it emerges.
 */
using UnityEngine;

public class BoatMaterialController : MonoBehaviour
{
    [SerializeField]
    private Material boatMaterial = null;

    private void Awake()
    {
        // These static events keep a reference to this component until OnDestroy.
        CameraDepth.OnCameraEmerge += SkyMapSwitcher_OnCameraEmerge;
        CameraDepth.OnCameraSubmerge += SkyMapSwitcher_OnCameraSubmerge;
    }

    void OnDestroy()
    {
        CameraDepth.OnCameraEmerge -= SkyMapSwitcher_OnCameraEmerge;
        CameraDepth.OnCameraSubmerge -= SkyMapSwitcher_OnCameraSubmerge;
    }

    private void SkyMapSwitcher_OnCameraSubmerge()
    {
        // The material asset itself is changed, so every renderer using it is affected.
        boatMaterial.SetFloat("_CutoffBelow", 1f);
    }

    private void SkyMapSwitcher_OnCameraEmerge()
    {
        boatMaterial.SetFloat("_CutoffBelow", 0f);
    }
}
