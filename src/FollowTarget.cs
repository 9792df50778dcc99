/*
 * Moves this rig toward the player's follow point each late update and pitches the child
 * cameraRotation transform with the rig's vertical speed, using damping times read from depth
 * curves. A static Instance set in Awake backs the static Position property. The static NoLerp
 * flag switches the rig to instant snapping in Update. CameraDepth's emerge event briefly drives
 * the pitch toward its maximum.
 */
using UnityEngine;
using FullSerializer;
using ExtraMath;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;

public class FollowTarget : MonoBehaviour
{
   
    /// <summary>
    /// Extra pitch and vertical offset for cameraRotation, each eased in using
    /// highAngleDampeningByDepth.
    /// </summary>
    public float RotationCameraBaseAngle { get; set; }
    public float RotationCameraBaseOffset { get; set;  }

    [SerializeField] private Transform cameraRotation;


    [SerializeField] private float positionDampening = 0.05f;
    [SerializeField] private float upDownDampening = 0.05f;
    [SerializeField] private AnimationCurve upDownDampeningByDepth;
    [SerializeField] private AnimationCurve highAngleDampeningByDepth;

    /// <summary>
    /// Pitch target in degrees; LateUpdate smooths toward it and then recomputes it from vertical
    /// speed.
    /// </summary>
    private float targetAngle;


    [SerializeField] private float maxUpDownRotation = 45;
    [SerializeField] private float minUpDownRotation = -45;

    [SerializeField]  private AnimationCurve minUpDownRotationByDepth;
    /// <summary>
    /// Turns the clamped vertical speed into a pitch target, so 3 units per second gives 45
    /// degrees.
    /// </summary>
    [SerializeField] private float degreesPerSecondPerUpDownDistanceTraveled = 15;

    [ShowInInspector] float depth;
    [ShowInInspector] float currentUpDownDampening;
    [ShowInInspector] float currentMinUpDownRotation;

    /// <summary>
    /// Set in Awake, so play-mode Position calls need Awake to have run first.
    /// </summary>
    static FollowTarget Instance;

    public static Vector3 Position
    {
        get
        {
            // Awake does not run in edit mode, so the property searches the scene for a
            // FollowTarget instead.
            if (Application.isPlaying)
            {
                return Instance.transform.position;
            }
            else
            {
                return FindObjectOfType<FollowTarget>().transform.position;
            }
        }
        set
        {
            if (Application.isPlaying)
            {
                Instance.transform.position = value;
            }
            else
            {
                FindObjectOfType<FollowTarget>().transform.position = value;
            }
        }
    }

    public static bool NoLerp { get; set; }



    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        CameraDepth.OnCameraEmerge += SkyMapSwitcher_OnCameraEmerge;
    }

    void OnDestroy()
    {
        CameraDepth.OnCameraEmerge -= SkyMapSwitcher_OnCameraEmerge;
    }

    void SkyMapSwitcher_OnCameraEmerge()
    {

        if (NoLerp == true)
        {
            return;
        }

        // Skipped during instant snapping. LateUpdate smooths toward targetAngle before
        // recomputing it, so the maximum set here steers only one damping step.
        targetAngle = maxUpDownRotation;
    }

    Vector3 dampPositionVelocity;
    float dampAngleVelocity;
    float dampOffsetVelocity;
    float dampOffsetPosition;
    float rotationCameraCurrentAngle;

    float upDownCurrentAngle;

    [ReadOnly] public float verticalVelocity;
    [ReadOnly] public float clampedVerticalVelocity;

    public bool doLerping = true;

	// Update is called once per frame
	void Update ()
    {
        if (NoLerp == true)
        {
            NoLerpMove();
        }
    }

    void LateUpdate()
    {
        if (NoLerp == true)
        {
            return;
        }

        if (doLerping)
        {
            depth = -WhalePlayer.Position.y;

            // Depth is already recorded at this point, but a zero frame time would divide by zero
            // in the velocity below.
            if (Time.deltaTime == 0) return;

            Vector3 previousPosition = transform.position;

            transform.position = Vector3.SmoothDamp(transform.position, WhalePlayer.PlayerInstance.FollowTarget.position, ref dampPositionVelocity,positionDampening);

            // Measured in units per second, positive while the rig moves down.
            verticalVelocity = (previousPosition.y - transform.position.y) / Time.deltaTime;

            // Removes a 2-unit-per-second dead zone but keeps the sign: 5 becomes 3, -3 becomes
            // -1, and anything within ±2 becomes 0.
            clampedVerticalVelocity = verticalVelocity - Mathf.Sign(verticalVelocity) * Mathf.Min(Mathf.Abs(verticalVelocity), 2f);

            rotationCameraCurrentAngle = Mathf.SmoothDampAngle(rotationCameraCurrentAngle, RotationCameraBaseAngle, ref dampOffsetPosition, highAngleDampeningByDepth.Evaluate(depth));

            // Uses the previous frame's target, because targetAngle is recomputed just after this
            // line.
            upDownCurrentAngle = Mathf.SmoothDampAngle(upDownCurrentAngle, targetAngle, ref dampAngleVelocity, upDownDampeningByDepth.Evaluate(depth));

            // A clamped speed of 3 times the default rate of 15 gives 45 degrees, which is the
            // default maximum.
            targetAngle = clampedVerticalVelocity * degreesPerSecondPerUpDownDistanceTraveled;



            //clamping is done here.
            targetAngle = Mathf.Clamp(targetAngle, minUpDownRotationByDepth.Evaluate(depth), maxUpDownRotation); 



            Vector3 updatedRotationCamera = cameraRotation.transform.localEulerAngles;

            // The pitch is the sum of the motion-driven angle and the base-angle offset.
            updatedRotationCamera.x = upDownCurrentAngle + rotationCameraCurrentAngle;
            cameraRotation.transform.localEulerAngles = updatedRotationCamera;


            Vector3 updatedPositionCamera = cameraRotation.transform.localPosition;

            updatedPositionCamera.y = Mathf.SmoothDampAngle(updatedPositionCamera.y, RotationCameraBaseOffset, ref dampOffsetVelocity, highAngleDampeningByDepth.Evaluate(depth));
            cameraRotation.transform.localPosition = updatedPositionCamera;

            currentUpDownDampening = upDownDampeningByDepth.Evaluate(depth);
            currentMinUpDownRotation = minUpDownRotationByDepth.Evaluate(depth);
        }
        else
        {
            // Clears the carried damping velocity, so re-enabling the rig starts from rest.
            dampPositionVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Snaps the position and pitch without damping and zeroes the position and pitch velocities,
    /// so they do not carry into LateUpdate's damping.
    /// </summary>
    void NoLerpMove()
    {
        if (doLerping)
        {
            transform.position = WhalePlayer.PlayerInstance.FollowTarget.position;
            dampPositionVelocity = Vector2.zero;

            Vector3 updatedRotationCamera = cameraRotation.transform.localEulerAngles;
            updatedRotationCamera.x = targetAngle;
            cameraRotation.transform.localEulerAngles = updatedRotationCamera;

            dampAngleVelocity = 0;
        }
    }
}
