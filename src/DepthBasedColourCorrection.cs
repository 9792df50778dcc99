/*
 * Grades the camera image by depth below y = 0. Curves sampled at the negated height give red,
 * green, blue and saturation factors, which a shader applies during the blit. The shader also
 * receives a skybox camera's render, drawn into a screen-sized texture that this component creates
 * and replaces.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DepthBasedColourCorrection : MonoBehaviour
{

    [SerializeField] bool useColourCorrection = true;
    [SerializeField] Shader colourGradeShader;
    [SerializeField] AnimationCurve redPercentage;
    [SerializeField] AnimationCurve greenPercentage;
    [SerializeField] AnimationCurve bluePercentage;
    [SerializeField] AnimationCurve totalGradingPercentage;
    [SerializeField] AnimationCurve saturationPercentage;


    [SerializeField] Camera skyboxCamera;

    Material material;

    void Start()
    {
        // Makes the camera render a depth texture that image effects can use.
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }

    RenderTexture skyboxRenderTexture;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (material == null)
        {
            material = new Material(colourGradeShader);
        }

        // Rebuilds the skybox texture whenever the screen size changes, releasing and destroying
        // the old one first, and points the skybox camera at the new one.
        if (skyboxRenderTexture == null || skyboxRenderTexture.width != Screen.width || skyboxRenderTexture.height != Screen.height)
        {
            if (skyboxRenderTexture != null)
            {
                skyboxRenderTexture.Release();
                Destroy(skyboxRenderTexture);
            }

            skyboxRenderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            skyboxRenderTexture.Create();

            skyboxCamera.targetTexture = skyboxRenderTexture;
        }
        float height = 0;

        // Depth below the water plane, positive while the camera is under y = 0.
        height = -transform.position.y;


        float saturation = saturationPercentage.Evaluate(height);


        float totalStrenght = totalGradingPercentage.Evaluate(height);
        float red = redPercentage.Evaluate(height);
        // totalGradingPercentage blends each channel from 1 toward its curve value; a total of 0.5
        // and a red curve value of 0.6 give 0.8.
        red = Mathf.Lerp(1, red, totalStrenght);

        float green = greenPercentage.Evaluate(height);
        green = Mathf.Lerp(1, green, totalStrenght);

        float blue = bluePercentage.Evaluate(height);
        blue = Mathf.Lerp(1, blue, totalStrenght);

        // Turning correction off writes neutral factors of 1 instead of skipping the blit, so the
        // skybox texture is still bound.
        if (!useColourCorrection)
        {
            red = 1;
            green = 1;
            blue = 1;
            saturation = 1;
        }

        material.SetFloat("_RedAmount", red);
        material.SetFloat("_GreenAmount", green);
        material.SetFloat("_BlueAmount", blue);
        material.SetFloat("_SaturationAmount", saturation);

        material.SetTexture("_SkyBoxTexture", skyboxRenderTexture);

        Graphics.Blit(source, destination, material);
    }
}
