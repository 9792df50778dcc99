/*
 * Holds the camera rig settings as a scene-wide singleton. Setting the dolly distance or its
 * multiplier moves a dolly transform along local Z. The high-angle toggle pushes an angle and an
 * offset into a FollowTarget on the same object. Each frame, the camera position is handed to
 * WaterSurfaceController.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class WhaleCameraController : MonoBehaviour
{
    
    private bool _useHighAngle;
    /// <summary>
    /// Assigned in Awake, so it is null until an instance has woken and refers to the last one to
    /// wake.
    /// </summary>
    public static WhaleCameraController Instance { get; private set; }
    /// <summary>
    /// Searches the loaded scene on every access, so it works in edit mode where Awake has not run.
    /// </summary>
    public static WhaleCameraController EditorInstance {
        get {
            return FindObjectOfType<WhaleCameraController>();
        }
    }
    public static WhaleCameraController EditorSafeInstance {
        get {
            return Application.isPlaying ? Instance : EditorInstance;
        }
    }

    [SerializeField]
    Camera mainCamera;

    public FadeToColor WhaleInternalsOverlayFader
    {
        get { return whaleInternalsOverlayFader; }
    }
    [SerializeField] FadeToColor whaleInternalsOverlayFader;
    public Material BackgroundCompositorMaterial
    {
        get { return backgroundCompositorMaterial; }
    }
    [SerializeField] Material backgroundCompositorMaterial;
    public SeascapeRenderController SeascapeRenderController
    {
        get { return seascapeRenderController; }
    }
    [SerializeField] SeascapeRenderController seascapeRenderController;
    [SerializeField]
    float cameraDolly = 14;
    public float CameraDolly
    {
        get { return cameraDolly; }
        set {
            cameraDolly = value;
            UpdateDolly();
        }
    }
    [SerializeField]
    float cameraDollyMultiplier = 0.333f;

    [Button("UpdateDolly")]
    void UpdateDolly()
    {
        // Negative so the camera sits behind the pivot; with the defaults 14 and 0.333 the local Z
        // becomes -4.662.
        cameraDollyTransform.SetLocalZ(-cameraDolly * cameraDollyMultiplier);
    }

    public float CameraDollyMultiplier
    {
        get { return cameraDollyMultiplier; }
        set {
            cameraDollyMultiplier = value;
            UpdateDolly();
        }
    }
    public GlobalFogWithCustomBackgroundAndColourCorrection GlobalFog
    {
        get { return globalFog; }
    }
    [SerializeField]
    GlobalFogWithCustomBackgroundAndColourCorrection globalFog;
    [SerializeField]
    Transform cameraDollyTransform;

    public bool UseHighAngle
    {
        get { return _useHighAngle; }
        set {
            _useHighAngle = value;
            // Uses the serialized high-angle values when on and 0 when off; GetComponent expects a
            // FollowTarget on this same GameObject.
            GetComponent<FollowTarget>().RotationCameraBaseAngle = _useHighAngle ? rotationCameraHighAngle : 0;
            GetComponent<FollowTarget>().RotationCameraBaseOffset = _useHighAngle ? rotationCameraHighOffset : 0;
        }
    }
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Self-assignment runs the setter so the serialized dolly value reaches the transform once
        // at startup.
        CameraDolly = CameraDolly;//update dolly
    }
    void Update()
    {
        WaterSurfaceController.SetPosition(mainCamera.transform.position);
    }
    [ContextMenu("Flick")]
    public void Flick()
    {
        UseHighAngle = !UseHighAngle;
    }

    [SerializeField]
    float rotationCameraHighAngle = 6;
    [SerializeField]
    float rotationCameraHighOffset = 1;


}
