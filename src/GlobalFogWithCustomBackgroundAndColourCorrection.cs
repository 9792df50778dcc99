/*
 * Full-screen fog effect that draws distance and/or height fog using its own fog settings, plus a
 * second mid-range fog band with a tint. CheckResources builds the material from fogShader;
 * OnRenderImage then packs camera, frustum, height and fog curve data into shader properties and
 * blits with the pass matching the enabled fog types. The fog colour can come from a texture, the
 * source image, or fogColor.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class GlobalFogWithCustomBackgroundAndColourCorrection : PostEffectsBase {
    [Tooltip("Apply distance-based fog?")]
    public bool distanceFog = true;

    [Tooltip("Distance fog is based on radial distance from camera when checked")]
    public bool useRadialDistance = false;

    [Tooltip("Apply height-based fog?")]
    public bool heightFog = true;

    [Tooltip("Fog top Y coordinate")]
    public float height = 1.0f;

    public float heightDensity = 2.0f;
    public float heightDensityMultiplier = 0.001f;

    [Tooltip("Push fog away from the camera by this amount")]
    public float startDistance = 0.0f;
    [Tooltip("Exclude far plane pixels from distance-based fog? (Skybox or clear color)")]
    public bool excludeFarPixels = true;

    [Header("Custom Fog Distance Parameters")]
    public FogMode fogMode = FogMode.Linear;
    public float fogStartDistance;
    public float fogDensity = 0.01f;
    public float fogDensityMultiplier = 0.001f;
    public float fogEndDistance = 300f;

    [Header("Custom Fog MidRange Distance Parameters")]
    public FogMode midRangeFogMode = FogMode.Linear;
    public float midRangeFogStartDistance;
    public float midRangeFogDensity = 0.01f;
    public float midRangeFogDensityMultiplier = 0.001f;
    public float midRangeFogEndDistance = 300f;
    public Color midRangeTintColor = Color.grey;

    [Header("Custom Fog Texture/Colour")]
    public bool useFogTexture = false;
    public bool useSourceImageAsTexture = false;
    public Texture fogTexture;

    public Color fogColor = Color.grey;


    public Shader fogShader = null;
    private Material fogMaterial = null;

    /// <summary>
    /// Returns false when the effect is unsupported, and also disables it through
    /// ReportAutoDisable.
    /// </summary>
    public override bool CheckResources() {
        CheckSupport(true);

        fogMaterial = CheckShaderAndCreateMaterial(fogShader, fogMaterial);

        if (!isSupported)
            ReportAutoDisable();
        return isSupported;
    }

    /// <summary>
    /// Runs after opaque geometry and before transparent objects are drawn.
    /// </summary>
    [ImageEffectOpaque]
    private void OnRenderImage(RenderTexture source, RenderTexture destination) {
        // With neither fog type enabled, the frame is copied through unchanged.
        if (CheckResources() == false || (!distanceFog && !heightFog)) {
            Graphics.Blit(source, destination);
            return;
        }

        Camera cam = GetComponent<Camera>();
        Transform camtr = cam.transform;
        Vector3[] frustumCorners = new Vector3[4];
        cam.CalculateFrustumCorners(new Rect(0, 0, 1, 1), cam.farClipPlane, cam.stereoActiveEye, frustumCorners);

        // TransformVector rotates and scales without translating, so these are world-space rays
        // from the camera to the far-plane corners.
        Vector3 bottomLeftCorner = camtr.TransformVector(frustumCorners[0]);
        Vector3 topLeftCorner = camtr.TransformVector(frustumCorners[1]);
        Vector3 topRightCorner = camtr.TransformVector(frustumCorners[2]);
        Vector3 bottomRightCorner = camtr.TransformVector(frustumCorners[3]);

        // Rows go bottom-left, bottom-right, top-left, top-right, an order different from the one
        // CalculateFrustumCorners returns.
        Matrix4x4 frustumCornersArray = Matrix4x4.identity;
        frustumCornersArray.SetRow(0, bottomLeftCorner);
        frustumCornersArray.SetRow(1, bottomRightCorner);
        frustumCornersArray.SetRow(2, topLeftCorner);
        frustumCornersArray.SetRow(3, topRightCorner);

        Vector3 cameraPos = camtr.position;
        // Camera height above the fog top; paramK is 1 when the camera is at or below that top.
        float FdotC = cameraPos.y - height;
        float paramK = (FdotC <= 0.0f ? 1.0f : 0.0f);
        float excludeDepth = (excludeFarPixels ? 1.0f : 2.0f);

        fogMaterial.SetMatrix("_FrustumCornersWS", frustumCornersArray);
        fogMaterial.SetVector("_CameraWS", cameraPos);

        fogMaterial.SetVector("_HeightParams", new Vector4(height, FdotC, paramK, heightDensity * heightDensityMultiplier * 0.5f));
        // startDistance is clamped to zero or more and sent negated.
        fogMaterial.SetVector("_DistanceParams", new Vector4(-Mathf.Max(startDistance, 0.0f), excludeDepth, 0, 0));

        FogMode mode = fogMode;
        // Both values are multiplied, so the defaults 0.01 × 0.001 give 0.00001.
        float density = fogDensity * fogDensityMultiplier;
        float start = fogStartDistance;
        float end = fogEndDistance;
        bool linear = (mode == FogMode.Linear);
        float diff = linear ? end - start : 0.0f;
        // Non-linear modes or start equal to end give zero instead of a divide by zero.
        float invDiff = Mathf.Abs(diff) > 0.0001f ? 1.0f / diff : 0.0f;

        // For linear fog, distance·z + w equals (end − d)/(end − start); start 0 and end 300 give
        // z = −1/300 and w = 1, falling from 1 at the camera to 0 at 300.
        var sceneFogParams = new Vector4(
            density * 1.2011224087f, // density / sqrt(ln(2)), used by Exp2 fog mode
            density * 1.4426950408f, // density / ln(2), used by Exp fog mode
            linear ? -invDiff : 0.0f,
            linear ? end * invDiff : 0.0f);

        // Passes the FogMode enum value as a float, plus a 1/0 flag for radial distance.
        Vector4 sceneFogEnd2 = new Vector4(
            (float)mode,
            useRadialDistance ? 1.0f : 0.0f,
            0.0f,
            0.0f);

        fogMaterial.SetVector("_SceneFogParams", sceneFogParams);
        fogMaterial.SetVector("_SceneFogMode", sceneFogEnd2);



        var sceneMidRangeFogParams = new Vector4();

        FogMode sceneMidRangeFogMode = midRangeFogMode;
        // Mid-range density is scaled by its own multiplier.
        float sceneMidRangeFogDensity = midRangeFogDensity * midRangeFogDensityMultiplier;
        float sceneMidRangeFogStartDistance = midRangeFogStartDistance;
        float sceneMidRangeFogEndDistance = midRangeFogEndDistance;

        bool sceneMidRangeUseLinear = (sceneMidRangeFogMode == FogMode.Linear);

        float sceneMidRangeFogDiff = sceneMidRangeUseLinear ? sceneMidRangeFogEndDistance - sceneMidRangeFogStartDistance : 0.0f;
        // Same linear terms as the scene fog, computed from the mid-range start and end.
        float sceneMidRangeFogInvDiff = Mathf.Abs(sceneMidRangeFogDiff) > 0.0001f ? 1.0f / sceneMidRangeFogDiff : 0.0f;

        sceneMidRangeFogParams.x = sceneMidRangeFogDensity * 1.2011224087f; // density / sqrt(ln(2)), used by Exp2 fog mode
        sceneMidRangeFogParams.y = sceneMidRangeFogDensity * 1.4426950408f; // density / ln(2), used by Exp fog mode
        sceneMidRangeFogParams.z = sceneMidRangeUseLinear ? -sceneMidRangeFogInvDiff : 0.0f;
        sceneMidRangeFogParams.w = sceneMidRangeUseLinear ? sceneMidRangeFogEndDistance * sceneMidRangeFogInvDiff : 0.0f;


        fogMaterial.SetVector("_SceneMidRangeFogParams", sceneMidRangeFogParams);
        fogMaterial.SetFloat("_SceneMidRangeFogMode", (float)sceneMidRangeFogMode);

        fogMaterial.SetColor("_CustomFogColor", fogColor);
        fogMaterial.SetColor("_CustomMidRangeFogTintColor", midRangeTintColor);

        // useSourceImageAsTexture picks the rendered frame over fogTexture; _UseCustomFogTex
        // decides whether either is used.
        if (useSourceImageAsTexture) {
            fogMaterial.SetTexture("_CustomFogTex", source);
        }
        else {
            fogMaterial.SetTexture("_CustomFogTex", fogTexture);
        }

        fogMaterial.SetFloat("_UseCustomFogTex", (useFogTexture) ? 1.0f : 0);

        // Pass 0 applies both fog types, pass 1 distance fog only, pass 2 height fog only; the
        // both-off case has already returned.
        int pass = 0;
        if (distanceFog && heightFog) {
            pass = 0;
        }
        else if (distanceFog) {
            pass = 1;

        }
        else {
            pass = 2;
        }

        Graphics.Blit(source, destination, fogMaterial, pass);

    }
}
