/*
 * Drives underwater lighting, skybox colours and fog from depth, every frame in edit mode and play
 * mode. Depth is the whale's negated height in play and a test slider otherwise. It is normalised
 * over 0..200 and used to evaluate gradients and curves. The results go to RenderSettings, the
 * main light, the skybox material and the camera's global fog. Read-only copies are stored for the
 * inspector. In edit mode the camera or whale can be pinned to the test depth to preview it.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class RenderingAndLightingController : MonoBehaviour {
    #region Editor Controls

    public const string EditorControls = "Editor Controls";

    /// <summary>
    /// Stands in for the whale's depth outside play mode, and sets the Y of the camera or whale
    /// when they are pinned.
    /// </summary>
    [SerializeField, BoxGroup(EditorControls), Range(-10, 200)]
    private float editorTestDepth;

	/// <summary>
	/// Applied only in edit mode.
	/// </summary>
	[SerializeField, BoxGroup(EditorControls), DisableInPlayMode]
	private bool lockCameraToDepth;

	/// <summary>
	/// Cleared in Awake when playing, so it can only pin the whale in edit mode.
	/// </summary>
	[SerializeField, BoxGroup(EditorControls)]
	private bool lockWhaleToDepth;

    #endregion Editor Controls

    #region Underwater Skybox Background colour

    public const string UnderwaterSkyBox = "Underwater Skybox Background colour";

    [SerializeField, BoxGroup(UnderwaterSkyBox)]
    private Color underwaterSkyBoxTopColour;

    [SerializeField, BoxGroup(UnderwaterSkyBox)]
    private Color underwaterSkyBoxMidColour;

    [SerializeField, BoxGroup(UnderwaterSkyBox)]
    private Color underwaterSkyBoxBottomColour;

    #endregion Underwater Skybox Background colour

    #region Background Compositor Settings

    public const string CompositorSettings = "Controls Background Compositer Settings";

    [SerializeField, BoxGroup(CompositorSettings)]
    private Gradient backgroundTintColor;

    /// <summary>
    /// Copy of the evaluated value, refreshed at the end of each Update for display.
    /// </summary>
    [SerializeField, BoxGroup(CompositorSettings), ReadOnly]
    private Color currentTintColor;

    #endregion Background Compositor Settings

    #region Lighting Controls

    public const string LightControls = "Controls Lighting Panel Settings";

    [SerializeField, BoxGroup(LightControls)]
    private Gradient ambientLightingColor;

    [SerializeField, BoxGroup(LightControls), ReadOnly]
    private Color currentAmbientColor;

    public const string LightIntensity = "Directional Light Intensity";

    /// <summary>
    /// Default curve goes from full intensity at the surface to zero at normalised depth 1, i.e.
    /// depth 200.
    /// </summary>
    [SerializeField, BoxGroup(LightIntensity)]
    private AnimationCurve lightIntensityByDepth = AnimationCurve.Linear(0f, 1f, 1f, 0f);

    [SerializeField, BoxGroup(LightIntensity), ReadOnly]
    private float currentLightIntensity;

    #endregion Lighting Controls

    #region Fog Controls

    public const string FogControls = "Fog Controls";

    [Header("Distance Fog")]
    [SerializeField, BoxGroup(FogControls)]
    private bool useDistanceFog = true;

    /// <summary>
    /// ShowIf takes the names of the condition methods below.
    /// </summary>
    [SerializeField, BoxGroup(FogControls), ShowIf("UsingDistanceFog")]
    private FogMode fogMode = FogMode.Linear;

    [Space(5)]
    [SerializeField, BoxGroup(FogControls), ShowIf("FogIsExponential")]
    private AnimationCurve fogDensity;

    [SerializeField, BoxGroup(FogControls), ReadOnly, ShowIf("FogIsExponential")]
    private float currentFogDensity;

    [SerializeField, BoxGroup(FogControls), ShowIf("FogIsLinear")]
    private AnimationCurve linearFogStart;

    [SerializeField, BoxGroup(FogControls), ShowIf("FogIsLinear")]
    private AnimationCurve linearFogEnd;

    [SerializeField, BoxGroup(FogControls), ReadOnly, ShowIf("FogIsLinear")]
    private float currentLinearFogStart;

    [SerializeField, BoxGroup(FogControls), ReadOnly, ShowIf("FogIsLinear")]
    private float currentLinearFogEnd;

    [Header("Height Fog")]
    [Space(5)]
    [SerializeField, BoxGroup(FogControls)]
    private bool useHeightFog = true;

    [Space(5)]
    [SerializeField, BoxGroup(FogControls), HideInInspector]
    private float fogDensityMultiplier = 0.001f;

    [SerializeField, BoxGroup(FogControls), ShowIf("UsingHeightFog")]
    private AnimationCurve heightFogDensity;

    [SerializeField, BoxGroup(FogControls), ShowIf("UsingHeightFog")]
    private AnimationCurve heightFogStart;

    [SerializeField, BoxGroup(FogControls), ReadOnly, ShowIf("UsingHeightFog")]
    private float currentHeightFogDensity;

    [SerializeField, BoxGroup(FogControls), ReadOnly, ShowIf("UsingHeightFog")]
    private float currentHeightFogStart;

    [SerializeField, BoxGroup(FogControls), HideInInspector]
    private float heightFogDensityMultiplier = 0.001f;

    [Space(5)]
    [SerializeField, BoxGroup(FogControls)]
    private Color midRangeFogTint;

    #endregion Fog Controls

    #region Above Water Skybox Controls

    public const string AboveWaterSkyBox = "Above Water Skybox Controls";

    [SerializeField, BoxGroup(AboveWaterSkyBox)]
    private Color skyBoxTopColour;

    [SerializeField, BoxGroup(AboveWaterSkyBox)]
    private Color skyBoxHorizonColour;

    #endregion Above Water Skybox Controls

    /// <summary>
    /// Update uses the light and the skybox material every frame, and uses the colour correction
    /// outside play mode, so these need assigning.
    /// </summary>
    [SerializeField, HideInInspector]
    private BackgroundColorCorrection backgroundColorCorrection;

    [SerializeField, HideInInspector]
    private Light mainDirectionalLight;

    [SerializeField, HideInInspector]
    private Material skyBoxMaterial;

    [SerializeField, HideInInspector]
    private Material aboveWaterMaterial;

    [SerializeField, HideInInspector]
    private Material belowWaterMaterial;

    /// <summary>
    /// Tests and conditional functions 
    /// for Odin Inspector functions in
    /// this class
    /// </summary>
    #region Odin Tests and Conditonal Functions

    private bool IsPlaying()
    {
        return Application.isPlaying;
    }

    /// <summary>
    /// Depth is positive going down, so a whale at y = -50 gives 50, mapped to 0.25. InverseLerp
    /// clamps, so above-surface depths and the slider's -10 give 0.
    /// </summary>
    private float NormalisedDepth
    {
        get
        {
            float depth = Application.isPlaying ? -WhalePlayer.Position.y : editorTestDepth;
            return Mathf.InverseLerp(0, 200, depth);
        }
    }

    private Color CurrentTintColor
    {
        get
        {
            return backgroundTintColor.Evaluate(NormalisedDepth);
        }
    }

    private Color CurrentAmbientColor
    {
        get
        {
            return ambientLightingColor.Evaluate(NormalisedDepth);
        }
    }

    /// <summary>
    /// Set in Awake; with several instances the last to wake wins.
    /// </summary>
    public static RenderingAndLightingController Instance { get; private set; }

    private float CurrentLightIntensity
    {
        get
        {
            return lightIntensityByDepth.Evaluate(NormalisedDepth);
        }
    }

    private float CurrentFogDensity
    {
        get
        {
            return fogDensity.Evaluate(NormalisedDepth);
        }
    }

    private float CurrentLinearFogStart
    {
        get
        {
            return linearFogStart.Evaluate(NormalisedDepth);
        }
    }

    private float CurrentLinearFogEnd
    {
        get
        {
            return linearFogEnd.Evaluate(NormalisedDepth);
        }
    }

    private bool UsingDistanceFog()
    {
        return useDistanceFog;
    }

    /// <summary>
    /// Both conditions need distance fog on. Any mode other than Linear counts as exponential.
    /// </summary>
    private bool FogIsLinear()
    {
        return (fogMode == FogMode.Linear && useDistanceFog);
    }

    private bool FogIsExponential()
    {
        return (fogMode != FogMode.Linear && useDistanceFog);
    }

    private float CurrentHeightFogDensity
    {
        get
        {
            return heightFogDensity.Evaluate(NormalisedDepth);
        }
    }

    private float CurrentHeightFogStart
    {
        get
        {
            return heightFogStart.Evaluate(NormalisedDepth);
        }
    }

    private bool UsingHeightFog()
    {
        return useHeightFog;
    }

    #endregion Odin Tests and Conditonal Functions

    /// <summary>
    /// Fog mode copied from the latest Update, shared across instances.
    /// </summary>
    private static FogMode staticFogMode = FogMode.Linear;

    private float timeOfLastUpdate;

    /// <summary>
    /// Separate Gradient holding the tint gradient's keys as of the last Update.
    /// </summary>
    private Gradient oldBackgroundColorCorrection;

    private void Awake()
    {
        Instance = this;

        if (Application.isPlaying) {
	        lockWhaleToDepth = false;
        }
    }

    /// <summary>
    /// Both null counts as unequal. Otherwise the key counts must match, and then each colour and
    /// alpha key's value and time must match at the same index.
    /// </summary>
    private static bool EqualsGradient(Gradient g1, Gradient g2)
    {
        if (g1 == null || g2 == null) {
            return false;
        }

        if (g1.colorKeys.Length != g2.colorKeys.Length || g1.alphaKeys.Length != g2.alphaKeys.Length) {
            return false;
        }

        for (int i = 0; i < g1.colorKeys.Length; i++) {
            if (g1.colorKeys[i].color != g2.colorKeys[i].color || g1.colorKeys[i].time != g2.colorKeys[i].time) {
                return false;
            }
        }

        for (int i = 0; i < g1.alphaKeys.Length; i++) {
            if (g1.alphaKeys[i].alpha != g2.alphaKeys[i].alpha || g1.alphaKeys[i].time != g2.alphaKeys[i].time) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The order matters: pinning and the editor depth are applied first, then lighting, skybox and
    /// fog are pushed, and then the inspector copies are refreshed from the same depth.
    /// </summary>
    private void Update()
    {
        if (!Application.isPlaying && lockCameraToDepth) {
	        // Negated because depth is measured downward from y = 0.
	        WhaleCameraController.EditorInstance.transform.SetGlobalY(-editorTestDepth);
        }

        if (lockWhaleToDepth) {
	        WhalePlayer.EditorInstance.transform.SetGlobalY(-editorTestDepth);
        }

        if (!Application.isPlaying) {
            backgroundColorCorrection.editorDepth = editorTestDepth;
        }

        UpdateLighting();
        UpdateSkyBoxColours();
        UpdateCompositor();
        UpdateFog();

        currentTintColor = CurrentTintColor;
        currentAmbientColor = CurrentAmbientColor;
        currentLightIntensity = CurrentLightIntensity;
        currentFogDensity = CurrentFogDensity;
        currentLinearFogStart = CurrentLinearFogStart;
        currentLinearFogEnd = CurrentLinearFogEnd;
        currentHeightFogDensity = CurrentHeightFogDensity;
        currentHeightFogStart = CurrentHeightFogStart;

        staticFogMode = fogMode;

        oldBackgroundColorCorrection = new Gradient();
        oldBackgroundColorCorrection.colorKeys = new List<GradientColorKey>(backgroundTintColor.colorKeys).ToArray();
        oldBackgroundColorCorrection.alphaKeys = new List<GradientAlphaKey>(backgroundTintColor.alphaKeys).ToArray();
    }

    private void UpdateCompositor()
    {
    }

    private void UpdateLighting()
    {
        // Flat mode makes the single ambient colour the whole ambient light.
        RenderSettings.ambientMode = AmbientMode.Flat;
        RenderSettings.ambientLight = CurrentAmbientColor;

        mainDirectionalLight.intensity = CurrentLightIntensity;
    }

    private void UpdateSkyBoxColours()
    {
        // Underwater and above-water colours are set together on one skybox material every frame.
        skyBoxMaterial.SetColor("_TopColor", underwaterSkyBoxTopColour);
        skyBoxMaterial.SetColor("_MidColor", underwaterSkyBoxMidColour);
        skyBoxMaterial.SetColor("_BottomColor", underwaterSkyBoxBottomColour);
        skyBoxMaterial.SetColor("_Sky", skyBoxTopColour);
        skyBoxMaterial.SetColor("_Horizon", skyBoxHorizonColour);
    }

    /// <summary>
    /// Every fog field is pushed each frame, including both linear and exponential values whichever
    /// mode is active, so the fog component gets the current depth's values.
    /// </summary>
    private void UpdateFog()
    {
        var whaleCameraController = WhaleCameraController.EditorSafeInstance;

        whaleCameraController.GlobalFog.distanceFog = useDistanceFog;
        whaleCameraController.GlobalFog.fogMode = fogMode;
        whaleCameraController.GlobalFog.fogDensity = CurrentFogDensity;
        whaleCameraController.GlobalFog.fogDensityMultiplier = fogDensityMultiplier;
        whaleCameraController.GlobalFog.fogStartDistance = CurrentLinearFogStart;
        whaleCameraController.GlobalFog.fogEndDistance = CurrentLinearFogEnd;

        whaleCameraController.GlobalFog.heightFog = useHeightFog;
        whaleCameraController.GlobalFog.heightDensity = CurrentHeightFogDensity;
        whaleCameraController.GlobalFog.heightDensityMultiplier = heightFogDensityMultiplier;
        whaleCameraController.GlobalFog.startDistance = CurrentHeightFogStart;

        whaleCameraController.GlobalFog.midRangeTintColor = midRangeFogTint;
    }
}
