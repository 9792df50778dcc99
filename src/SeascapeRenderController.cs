/*
 * Keeps two render textures at the right size and assigns them: the volumetric cloud texture uses
 * the inspector width and height, and the fog mask texture uses the screen size. In edit mode this
 * runs from Update, and in play mode from OnPreRender, just before the camera on this object
 * renders.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SeascapeRenderController : MonoBehaviour {



    [Header("Volumetric Clouds")]
    [SerializeField]
    RenderVolumetricMaterialFullscreen volumetricCloudRenderController;
    [SerializeField] RenderTexture volumetricCloudsRenderTexture;

    [Header("Height and Depth Fog Mask")]
    [SerializeField]
    GlobalFogWithCustomBackgroundAndColourCorrection emptyHeightDepthFogController;
    [SerializeField] RenderTexture emptyHeightDepthFogRenderTexture;


    [SerializeField, Range(10, 200)] int volumetricCloudsRenderTextureWidth = 100;
    [SerializeField, Range(10, 200)] int volumetricCloudsRenderTextureHeight = 100;


    public bool halfResOnLowQ = true;

    /// <summary>
    /// Releases and re-creates the texture only when its size differs, so calling this every frame
    /// allocates nothing once the sizes agree.
    /// </summary>
    void EnsureRenderTextureIsSize(RenderTexture rt, int width, int height)
    {
        if (rt.width != width || rt.height != height)
        {
            rt.Release();

            rt.width = width;
            rt.height = height;

            rt.Create();
        }
    }





    void Update()
    {
        if (Application.isPlaying == false)
        {
            UpdateVariables();
        }


    }
    void OnPreRender()
    {
        if (Application.isPlaying)
        {
            UpdateVariables();
        }


    }

    void UpdateVariables()
    {
        // Both references must be set; if either the controller or the texture is unassigned, that
        // pass is skipped.
        if (volumetricCloudRenderController && volumetricCloudsRenderTexture)
        {
            EnsureRenderTextureIsSize(volumetricCloudsRenderTexture, volumetricCloudsRenderTextureWidth, volumetricCloudsRenderTextureHeight);

            volumetricCloudRenderController.targetRenderTexture = volumetricCloudsRenderTexture;
        }


        if (emptyHeightDepthFogController && emptyHeightDepthFogRenderTexture)
        {
            EnsureRenderTextureIsSize(emptyHeightDepthFogRenderTexture, Screen.width, Screen.height);

            // The fog controller's own camera then renders into the mask texture.
            emptyHeightDepthFogController.GetComponent<Camera>().targetTexture = emptyHeightDepthFogRenderTexture;
        }

        float height = 0;

        height = -transform.position.y;
        





    }





}
