/*
 * Drives a whale's Rigidbody each physics step from the poses of its body parts and from queued
 * movement strokes. Callers move the jaw, body, flippers and tail with DOTween tweens and queue
 * PositionAction strokes. FixedUpdate turns the queued strokes into timed force and torque
 * coroutines and applies buoyancy and gravity at each mass point. It also applies tail-swipe
 * torques shaped by body and flipper pose, direction-relative drag, sideways-to-forward velocity
 * transfer and rotation snapping at rest, then estimates accelerations by finite differences and
 * updates jaw-driven inflation. Start must run first, because it fills the above-water table, sets
 * the mass, places the extra mass point and builds the stroke table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using Sirenix.OdinInspector;

/// <summary>
/// Pairs an inspector curve with a scale, so one curve shape can be reused at different strengths.
/// </summary>
[System.Serializable]
public class MultipliedAnimationCurve
{
    public AnimationCurve Curve;
    public float Multiplier;

    /// <summary>
    /// Samples the curve and scales the result: with Multiplier 2 and a curve value of 0.25 at the
    /// given time, this returns 0.5. Curve must be assigned.
    /// </summary>
    public float Evaluate(float time) {
        return Curve.Evaluate(time) * Multiplier;
    }
}

public class WhalePhysics : MonoBehaviour
{
    /// <summary>
    /// Supplies the full-scale mass, the air density and the depth-dependent densities that
    /// FixedUpdate reads, so it must be assigned before Start.
    /// </summary>
    [SerializeField] private WhaleProperties whaleProperties = null;
    /// <summary>
    /// Duration in seconds over which every queued stroke spreads its force or torque. It is
    /// exposed as StepTime.
    /// </summary>
    [SerializeField] private float totalStepTime = 1.5f;
    /// <summary>
    /// Scale applied to both flipper strokes when a left and a right Forward/Back stroke arrive in
    /// the same physics step. At 1.3, each of them runs 30% stronger.
    /// </summary>
    [SerializeField] private float multiFlipperForceMultiplier = 1.3f;
    /// <summary>
    /// Maps the size of a body bend (0..1 on one axis) to its share of the tail-swipe torque. The
    /// sign of the bend is applied again afterwards.
    /// </summary>
    [SerializeField] private AnimationCurve bodyPositionAffectantModifier = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// Maps the size of the combined flipper tilt to its share of the swipe torque; the sign is
    /// applied again afterwards, as for the body.
    /// </summary>
    [SerializeField] private AnimationCurve flipperPositionAffectantModifier = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// Inflation added per second for each unit of local forward speed while the jaw is fully open.
    /// Partial jaw openings scale it down in proportion.
    /// </summary>
    [SerializeField] private float jawInflationPerVelocityPerSecond = 0.1f;

    public float StepTime { get { return totalStepTime; } }

    [SerializeField] private Rigidbody rigidBody = null;
    [HeaderAttribute("Body Part Affects")]
    [SerializeField] private MultipliedAnimationCurve tailMovementForce = null;
    [SerializeField] private MultipliedAnimationCurve tailVeryMovementForce = null;
    [SerializeField] private MultipliedAnimationCurve flippersMovementForce = null;
    [SerializeField] private MultipliedAnimationCurve flippersVeryMovementForce = null;
    // Flipper movement
    [SerializeField] private MultipliedAnimationCurve flipperRollTorque = null;
    [SerializeField] private MultipliedAnimationCurve flipperVeryRollTorque = null;
    [SerializeField] private MultipliedAnimationCurve flipperOrientationTorque = null;
    [SerializeField] private MultipliedAnimationCurve flipperVeryOrientationTorque = null;
    // Flipper position changes
    [SerializeField] private MultipliedAnimationCurve flippersTiltTorque = null;
    [SerializeField] private MultipliedAnimationCurve flippersVeryTiltTorque = null;
    /// <summary>
    /// These AffectorInfo blocks feed ApplyAllForces during a tail down-swipe. Each supplies force
    /// vectors that are scaled by the swipe's acceleration or velocity.
    /// </summary>
    [SerializeField] private AffectorInfo bodyTorqueAtFullUpDownBend = null;
    [SerializeField] private AffectorInfo bodyTorqueAtFullLeftRightBend = null;
    [SerializeField] private AffectorInfo flipperTorqueAtFullUpDownTilt = null;
    /// <summary>
    /// Sampled over the normalized down-swipe time, 0 at the start and 1 when the tween ends, to
    /// shape both body-bend torques.
    /// </summary>
    [SerializeField] private MultipliedAnimationCurve tailMoveOnBodyAffectDistribution = null;
    /// <summary>
    /// Supplies the force vector that each flipper scales by its own up/down tilt during a swipe.
    /// </summary>
    [SerializeField] private AffectorInfo flipperForceAtFullUpDownTilt = null;
    /// <summary>
    /// Holds the last (left z − right z)/2 computed during a swipe, for inspection.
    /// </summary>
    [SerializeField, ReadOnly] private float combinedFlipperPosition = 0;

    [HeaderAttribute("Physics")]
    [SerializeField] [Range(0, 1)] private float airInLungs = 0;
    /// <summary>
    /// Lung fill below which the low-air event fires at 200 m depth. The threshold scales linearly
    /// with depth.
    /// </summary>
    [SerializeField] private float emergencyBreachAt200mPercentage = 0;
    [SerializeField] [Range(0, 1)] private float inflation = 0;
    /// <summary>
    /// SmoothDamp state carried between steps while inflation decays with the jaw closed.
    /// </summary>
    private float inflationVelocity;
    [HeaderAttribute("f_dragLin proportional to v^dragPowerLin")]
    [SerializeField] private UnityEngine.Vector3 linearDragFactor = default(UnityEngine.Vector3);
    /// <summary>
    /// Forward-axis factors that replace the z entry of linearDragFactor. The moving factor applies
    /// while the jaw is shut and the tail moves or the whale glides. The backwards factor applies
    /// whenever local forward velocity is negative.
    /// </summary>
    [SerializeField] private float linearDragBackwardsFactor = 0;
    [SerializeField] private float linearDragMovingFactor = 0;
    [SerializeField] private float linearDragMultiplier = 1;
    [SerializeField] private float angularDragMultiplier = 1;
    /// <summary>
    /// Overwritten for each axis in FixedUpdate, so the inspector shows the z-axis value from the
    /// last step.
    /// </summary>
    [SerializeField, ReadOnly] private float linearDragFactorComponent = 0;
    /// <summary>
    /// Exponent on speed in the linear drag: 2 makes drag proportional to v squared.
    /// </summary>
    [SerializeField] private float linearDragPower = 0;
    [HeaderAttribute("f_dragAng proportional to v^dragPowerAng")]
    [SerializeField] private UnityEngine.Vector3 angularDragFactor = default(UnityEngine.Vector3);
    [SerializeField] private float angularDragPower = 0;
    /// <summary>
    /// Points where buoyancy and gravity are applied, with massPointOffset counted as one more. At
    /// least one entry is needed for the per-point divisions.
    /// </summary>
    [SerializeField] private Transform[] massPoints = null;
    /// <summary>
    /// Extra mass point that CalculateLocalCenterOfMass repositions. Buoyancy and submersion counts
    /// treat it like the others.
    /// </summary>
    [SerializeField] private Transform massPointOffset = null;
    /// <summary>
    /// Inspector mirrors written every FixedUpdate. velocity and angularVelocity also feed the
    /// finite-difference acceleration estimates.
    /// </summary>
    [SerializeField, ReadOnly] private UnityEngine.Vector3 velocity = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private UnityEngine.Vector3 localVelocity = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private UnityEngine.Vector3 localDragForce = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private float speed = 0;
    [SerializeField, ReadOnly] private UnityEngine.Vector3 angularVelocity = default(UnityEngine.Vector3);
    /// <summary>
    /// Holds the last non-zero up/down body-bend torque from a tail swipe.
    /// </summary>
    [SerializeField, ReadOnly] private UnityEngine.Vector3 upDownTorque;
    [SerializeField, ReadOnly] private UnityEngine.Vector3 localDragTorque = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private UnityEngine.Vector3 localAngularVelocity = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private UnityEngine.Vector3 acceleration = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private UnityEngine.Vector3 localAcceleration = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private UnityEngine.Vector3 angularAcceleration = default(UnityEngine.Vector3);
    [SerializeField, ReadOnly] private float angleOfTravel = 0;
    /// <summary>
    /// Rate, in speed per second, at which sideways velocity is turned forward, keyed by the angle
    /// in degrees between forward and velocity.
    /// </summary>
    [SerializeField] private AnimationCurve velocityTransferedForwardPerSecondByAngle = null;
    /// <summary>
    /// Euler step per axis that the rotation eases towards when nearly still: 15 snaps each axis to
    /// a multiple of 15 degrees.
    /// </summary>
    [SerializeField] private UnityEngine.Vector3 snapToNearestDegree = UnityEngine.Vector3.one * 15;
    /// <summary>
    /// Maximum degrees per second of that snapping.
    /// </summary>
    [SerializeField] private float snapAdjustDegreesPerSecond = 1;
    [SerializeField] private List<GameObject> ignoreCollidersForTensorCalcsUnder = new List<GameObject>();

    /// <summary>
    /// Each of these properties reads or writes the Multiplier of one stroke curve. A stroke lambda
    /// reads Multiplier when the stroke starts and hands the product to a coroutine. A change
    /// therefore affects later strokes, not ones already running.
    /// </summary>
    public float TailMovementForceMultiplier {
        get {
            return tailMovementForce.Multiplier;
        }
        set {
            tailMovementForce.Multiplier = value;
        }
    }
    public float TailVeryMovementForceMultiplier {
        get {
            return tailVeryMovementForce.Multiplier;
        }
        set {
            tailVeryMovementForce.Multiplier = value;
        }
    }
    public float FlippersMovementForceMultiplier {
        get {
            return flippersMovementForce.Multiplier;
        }
        set {
            flippersMovementForce.Multiplier = value;
        }
    }
    public float FlippersVeryMovementForceMultiplier {
        get {
            return flippersVeryMovementForce.Multiplier;
        }
        set {
            flippersVeryMovementForce.Multiplier = value;
        }
    }
    public float FlipperOrientationForceTorque {
        get {
            return flipperOrientationTorque.Multiplier;
        }
        set {
            flipperOrientationTorque.Multiplier = value;
        }
    }
    public float FlipperVeryOrientationForceTorque {
        get {
            return flipperVeryOrientationTorque.Multiplier;
        }
        set {
            flipperVeryOrientationTorque.Multiplier = value;
        }
    }
    public float FlipperTiltForceTorque {
        get {
            return flippersTiltTorque.Multiplier;
        }
        set {
            flippersTiltTorque.Multiplier = value;
        }
    }
    public float FlipperVeryTiltForceTorque {
        get {
            return flippersVeryTiltTorque.Multiplier;
        }
        set {
            flippersVeryTiltTorque.Multiplier = value;
        }
    }
    public float FlipperRollForceTorque {
        get {
            return flipperRollTorque.Multiplier;
        }
        set {
            flipperRollTorque.Multiplier = value;
        }
    }
    public float FlipperVeryRollForceTorque {
        get {
            return flipperVeryRollTorque.Multiplier;
        }
        set {
            flipperVeryRollTorque.Multiplier = value;
        }
    }
    /// <summary>
    /// Scales the buoyancy and gravity forces on submerged points. As an auto-property it starts at
    /// 0, the C# default, until a caller sets it.
    /// </summary>
    public float BuoyancyMultiplier { get; set; }
    /// <summary>
    /// Sets the same multiplier on both body-bend affector blocks.
    /// </summary>
    public void SetBendAffectorInfoMultipliers(float multiplier) {
        bodyTorqueAtFullUpDownBend.ValueMultiplier = multiplier;
        bodyTorqueAtFullLeftRightBend.ValueMultiplier = multiplier;
    }
    /// <summary>
    /// Sets the same multiplier on both flipper affector blocks.
    /// </summary>
    public void SetFlipperAffectorInfoMultipliers(float multiplier) {
        flipperTorqueAtFullUpDownTilt.ValueMultiplier = multiplier;
        flipperForceAtFullUpDownTilt.ValueMultiplier = multiplier;
    }
    /// <summary>
    /// The setter stores the value as given; only the inspector range limits it to 0..1.
    /// </summary>
    public float AirInLungs { get { return airInLungs; } set { airInLungs = value; } }
    public float Inflation { get { return inflation; } }
    /// <summary>
    /// These drag getters fold in LinearDragMultiplier, so a multiplier of 2 doubles every linear
    /// drag factor.
    /// </summary>
    public UnityEngine.Vector3 LinearDragFactor { get { return linearDragFactor * LinearDragMultiplier; } }
    public float LinearDragBackwardsFactor { get { return linearDragBackwardsFactor * LinearDragMultiplier; } }
    public float LinearDragMovingFactor { get { return linearDragMovingFactor * LinearDragMultiplier; } }
    public float LinearDragPower { get { return linearDragPower; } }
    public float LinearDragMultiplier { get { return linearDragMultiplier; } set { linearDragMultiplier = value; } }
    public float AngularDragMultiplier { get { return angularDragMultiplier; } set { angularDragMultiplier = value; } }
    public UnityEngine.Vector3 SnapToNearestDegree { get { return snapToNearestDegree; } }
    /// <summary>
    /// Extrapolates linearly from the current velocity and ignores acceleration: at (0,0,5) per
    /// second, the point 2 s ahead lies 10 units further along z.
    /// </summary>
    public UnityEngine.Vector3 PredictedPosition(float time) {
        return transform.position + Velocity * time;
    }
    /// <summary>
    /// Raised on every physics step while lung air stays below the depth-scaled threshold, not just
    /// once.
    /// </summary>
    public event System.Action OnAirLevelDangerouslyLow;
    private float massMultiplier = 1;
    public float ActualMass {
        get {
            return rigidBody.mass;
        }
    }
    /// <summary>
    /// The setter recomputes the Rigidbody mass from the full-scale mass, so 0.5 halves it. The
    /// change never compounds on the current mass.
    /// </summary>
    public float MassMultiplier {
        get {
            return massMultiplier;
        }
        set {
            massMultiplier = value;
            rigidBody.mass = whaleProperties.MassAtFullScale * massMultiplier;
        }
    }
    public UnityEngine.Vector3 AngularVelocity {
        get {
            return rigidBody.angularVelocity;
        }
    }
    /// <summary>
    /// Finite-difference value, updated at the end of FixedUpdate.
    /// </summary>
    public UnityEngine.Vector3 AngularAcceleration { get; private set; }
    public UnityEngine.Vector3 Velocity {
        get {
            return rigidBody.velocity;
        }
    }
    public UnityEngine.Vector3 Acceleration { get; private set; }
    /// <summary>
    /// Velocity component along the current forward axis. It points backwards when the whale moves
    /// tail-first.
    /// </summary>
    public UnityEngine.Vector3 ForwardVelocity {
        get {
            return Vector3.Project(rigidBody.velocity, transform.forward);
        }
    }
    /// <summary>
    /// Signed speed along forward: the projection's length is negated when it points more than 90
    /// degrees from forward, so reversing at 3 per second gives -3.
    /// </summary>
    public float ForwardSpeed {
        get {
            float speed = ForwardVelocity.magnitude;
            if (Vector3.Angle(ForwardVelocity, transform.forward) > 90) {
                speed *= -1;
            }
            return speed;
        }
    }
    /// <summary>
    /// Converts metres per second to kilometres per hour: 10 gives 36.
    /// </summary>
    public float KPH {
        get {
            return ForwardSpeed * 3.6f;
        }
    }
    public UnityEngine.Vector3 ForwardAcceleration {
        get {
            return UnityEngine.Vector3.Project(Acceleration, transform.forward);
        }
    }
    /// <summary>
    /// True only when the body is centred, both flipper x values are -1 (the Back pose) and the
    /// tail is straight. The exact comparisons hold only once tweens have settled on those targets.
    /// </summary>
    private bool Gliding {
        get {
            return bodyPosition.x == 0 && bodyPosition.y == 0 && leftFlipperPosition.x == -1 && rightFlipperPosition.x == -1 && tailPosition == 0;
        }
    }
    /// <summary>
    /// When false, the drag force is still computed and stored in localDragForce, but it is not
    /// applied.
    /// </summary>
    public bool doDirectionRelativeLinearDrag = true;
    public bool doVelocityTransfer = true;
    public bool doDirectionRelativeAngularDrag = true;
    public bool doInertiaTensorReset = true;
    public bool doBouyantForce = true;
    public bool doCenterOfMassReset = true;

    /// <summary>
    /// Counts massPoints plus massPointOffset.
    /// </summary>
    public int MassPointsCount {
        get {
            return massPoints.Length + 1;
        }
    }
    public class MassPointInfo {
        public Transform transform;
        public bool isAboveWater;
    }
    /// <summary>
    /// Yields each mass point, then massPointOffset, with its above-water flag from the latest
    /// FixedUpdate. Start must have filled isAboveWater first, or the dictionary indexer throws.
    /// </summary>
    public IEnumerable<MassPointInfo> MassPoints {
        get {
            foreach (var mp in massPoints) {
                yield return new MassPointInfo() {
                    transform = mp, isAboveWater = isAboveWater[mp]
                };
            }
            yield return new MassPointInfo() {
                transform = massPointOffset, isAboveWater = isAboveWater[massPointOffset]
            };
        }
    }
    [ReadOnly] public UnityEngine.Vector3 calculatedLocalCenterOfMass;
    [ReadOnly] public UnityEngine.Vector3 ridgedBodyLocalCenterOfMass;
    [ReadOnly] public UnityEngine.Vector3 localCenterOfMassOffsetValue;
    [ReadOnly] public UnityEngine.Vector3 offsetLocalCenterOfMass;

    /// <summary>
    /// Averages the mass points in local space and derives the point that would bring the average
    /// of all n+1 points onto the Rigidbody's centre of mass. It then averages again, which
    /// algebraically equals that centre, so massPointOffset lands on it. Example: with n=2, points
    /// averaging (0,0,1) and a centre at (0,0,0), the offset value is (0,0,-2), and
    /// (2·(0,0,1)+(0,0,-2))/3 = (0,0,0).
    /// </summary>
    [ContextMenu("Calculate Local Center Of Mass()")]
    void CalculateLocalCenterOfMass() {
        ridgedBodyLocalCenterOfMass = rigidBody.centerOfMass;
        calculatedLocalCenterOfMass = UnityEngine.Vector3.zero;
        foreach (var massPoint in massPoints) {
            calculatedLocalCenterOfMass += transform.InverseTransformPoint(massPoint.position);
        }
        // Divides by the point count, so an empty massPoints array yields NaN components.
        calculatedLocalCenterOfMass /= massPoints.Length;
        localCenterOfMassOffsetValue = (ridgedBodyLocalCenterOfMass-calculatedLocalCenterOfMass) * massPoints.Length + ridgedBodyLocalCenterOfMass;
        offsetLocalCenterOfMass = (calculatedLocalCenterOfMass*massPoints.Length + localCenterOfMassOffsetValue)/(massPoints.Length+1);
        massPointOffset.position = transform.TransformPoint(offsetLocalCenterOfMass);
    }
    
    private UnityEngine.Vector3 realInertiaTensor;
    private UnityEngine.Quaternion realInertiaTensorRotation;
    /// <summary>
    /// Above-water flag per mass point transform, refreshed every FixedUpdate.
    /// </summary>
    private Dictionary<Transform, bool> isAboveWater = new Dictionary<Transform, bool>();
    /// <summary>
    /// Maps each stroke (body part, from, to) to the launcher for its force or torque coroutine. It
    /// is built in Start.
    /// </summary>
    private System.Collections.Generic.Dictionary<PositionAction, System.Action<float>> positionActionToMovement;
    [SerializeField, ReadOnly] float jawPosition = 0;
    [SerializeField, ReadOnly] Vector2 bodyPosition = UnityEngine.Vector2.zero;
    /// <summary>
    /// A flipper pose is encoded as a direction: z is up (+1) or down (-1), x is forward (+1) or
    /// back (-1), and y is raised or lowered. Both flippers start Up.
    /// </summary>
    [SerializeField, ReadOnly] Vector3 leftFlipperPosition = Vector3.forward;
    [SerializeField, ReadOnly] Vector3 rightFlipperPosition = Vector3.forward;
    /// <summary>
    /// Tail pose: 1 is up, -1 is down and 0 is straight.
    /// </summary>
    [SerializeField, ReadOnly] float tailPosition = 0;
    /// <summary>
    /// Strokes queued by PerformPositionAction and consumed by the next FixedUpdate.
    /// </summary>
    List<PositionAction> positionActionsToPerform = new List<PositionAction>();
    /// <summary>
    /// Handle of the pending delayed clear, kept so a new tail move can cancel it.
    /// </summary>
    Coroutine stopTailMovingFlag;
    Tween tailTween;
    /// <summary>
    /// True from the start of a tail move until two frames after its tween completes.
    /// </summary>
    bool tailMoving;
    /// <summary>
    /// Set only for moves that start fully up and go Straight or Down. Together with tailMoving, it
    /// enables the swipe torques in FixedUpdate.
    /// </summary>
    bool tailMovingDownFromUp;
    float tailMovingDownFromUpStartTime;
    float tailMovingDownFromUpTotalTime;
    /// <summary>
    /// Previous step's velocities, used for the finite-difference estimates.
    /// </summary>
    private UnityEngine.Vector3 oldVelocity;
    private UnityEngine.Vector3 oldAngularVelocity;
    /// <summary>
    /// The order matters here. The above-water table must exist before MassPoints is enumerated,
    /// and the mass is set before anything reads it. The offset point is placed from the
    /// Rigidbody's centre of mass.
    /// </summary>
    void Start() {
        foreach (var mp in massPoints) {
            isAboveWater[mp] = false;
        }
        isAboveWater[massPointOffset] = false;
        rigidBody.mass = whaleProperties.MassAtFullScale;
        // Reassigns through the setter, so the mass becomes MassAtFullScale times the current
        // multiplier and replaces the plain value set just above.
        MassMultiplier = MassMultiplier;
        CalculateLocalCenterOfMass();
        {
            List<Collider> temporaryColliders = new List<Collider>();
            foreach (var go in ignoreCollidersForTensorCalcsUnder) {
                temporaryColliders.AddRange(go.GetComponentsInChildren<Collider>());
            }
            foreach (var c in temporaryColliders) {
                c.enabled = false;
            }
            foreach (var c in temporaryColliders) {
                c.enabled = true;
            }
        }
        // The left and right flippers map the same transition to opposite signs, so the mirror
        // stroke turns the body the other way. The "Very" curves cover full swings (Down↔Up,
        // Forward↔Back); the plain ones cover a return to Straight. A queued action reaches an
        // entry only when the dictionary's comparer treats it as equal to a key.
        positionActionToMovement = new Dictionary<PositionAction, Action<float>>()
        {
            {
                new PositionAction() { bodyPart = BodyPart.Tail, fromPosition = Position.Up, toPosition = Position.Straight }, multiplier => {
                    // Tail strokes exist only for moves that start at Up. Any other queued tail
                    // transition has no entry and is dropped.
                    AddMoveForceForward(tailMovementForce.Curve, tailMovementForce.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.Tail, fromPosition = Position.Up, toPosition = Position.Down }, multiplier => {
                    AddMoveForceForward(tailVeryMovementForce.Curve, tailVeryMovementForce.Multiplier * multiplier, StepTime);
                }
            },

            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Down, toPosition = Position.Straight }, multiplier => {
                    AddRollTorque(flipperRollTorque.Curve, flipperRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Up, toPosition = Position.Straight }, multiplier => {
                    AddRollTorque(flipperRollTorque.Curve, -flipperRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Forward, toPosition = Position.Straight }, multiplier => {
                    AddYawTorque(flipperOrientationTorque.Curve, flipperOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Back, toPosition = Position.Straight }, multiplier => {
                    AddYawTorque(flipperOrientationTorque.Curve, -flipperOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },

            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Down, toPosition = Position.Up }, multiplier => {
                    AddRollTorque(flipperVeryRollTorque.Curve, flipperVeryRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Up, toPosition = Position.Down }, multiplier => {
                    AddRollTorque(flipperVeryRollTorque.Curve, -flipperVeryRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Forward, toPosition = Position.Back }, multiplier => {
                    AddYawTorque(flipperVeryOrientationTorque.Curve, flipperVeryOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.LeftFlipper, fromPosition = Position.Back, toPosition = Position.Forward }, multiplier => {
                    AddYawTorque(flipperVeryOrientationTorque.Curve, -flipperVeryOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Down, toPosition = Position.Straight }, multiplier => {
                    AddRollTorque(flipperRollTorque.Curve, -flipperRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Up, toPosition = Position.Straight }, multiplier => {
                    AddRollTorque(flipperRollTorque.Curve, flipperRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Forward, toPosition = Position.Straight }, multiplier => {
                    AddYawTorque(flipperOrientationTorque.Curve, -flipperOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Back, toPosition = Position.Straight }, multiplier => {
                    AddYawTorque(flipperOrientationTorque.Curve, flipperOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },

            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Down, toPosition = Position.Up }, multiplier => {
                    AddRollTorque(flipperVeryRollTorque.Curve, -flipperVeryRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Up, toPosition = Position.Down }, multiplier => {
                    AddRollTorque(flipperVeryRollTorque.Curve, flipperVeryRollTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Forward, toPosition = Position.Back }, multiplier => {
                    AddYawTorque(flipperVeryOrientationTorque.Curve, -flipperVeryOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.RightFlipper, fromPosition = Position.Back, toPosition = Position.Forward }, multiplier => {
                    AddYawTorque(flipperVeryOrientationTorque.Curve, flipperVeryOrientationTorque.Multiplier * multiplier, StepTime);
                }
            },

            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Down, toPosition = Position.Straight }, multiplier => {
                    // Tilt strokes on both flippers pitch the body. Paddling strokes push along
                    // forward: Forward→Straight pushes ahead and Back→Straight pushes backwards.
                    AddPitchTorque(flippersTiltTorque.Curve, flippersTiltTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Up, toPosition = Position.Straight }, multiplier => {
                    AddPitchTorque(flippersTiltTorque.Curve, -flippersTiltTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Forward, toPosition = Position.Straight }, multiplier => {
                    AddForceForward(flippersMovementForce.Curve, flippersMovementForce.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Back, toPosition = Position.Straight }, multiplier => {
                    AddForceForward(flippersMovementForce.Curve, -flippersMovementForce.Multiplier * multiplier, StepTime);
                }
            },

            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Down, toPosition = Position.Up }, multiplier => {
                    AddPitchTorque(flippersVeryTiltTorque.Curve, flippersVeryTiltTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Up, toPosition = Position.Down }, multiplier => {
                    AddPitchTorque(flippersVeryTiltTorque.Curve, -flippersVeryTiltTorque.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Forward, toPosition = Position.Back }, multiplier => {
                    AddForceForward(flippersVeryMovementForce.Curve, flippersVeryMovementForce.Multiplier * multiplier, StepTime);
                }
            },
            {
                new PositionAction() { bodyPart = BodyPart.BothFlippers, fromPosition = Position.Back, toPosition = Position.Forward }, multiplier => {
                    AddForceForward(flippersVeryMovementForce.Curve, -flippersVeryMovementForce.Multiplier * multiplier, StepTime);
                }
            },
        };
    }

    /// <summary>
    /// Fraction of mass points found under water in the last FixedUpdate, from 0 to 1.
    /// </summary>
    public float PercentageOfBodyInWater { get; private set; }
    /// <summary>
    /// Wave heights keyed by exact world position. The cache is cleared every Update, so a lookup
    /// is reused only for identical positions within one frame.
    /// </summary>
    private Dictionary<UnityEngine.Vector3, float> waterHeightCache = new Dictionary<UnityEngine.Vector3, float>();

    /// <summary>
    /// Tweens linear and angular velocity to zero over the given seconds. No tween handle is kept,
    /// so these tweens cannot be stopped from here.
    /// </summary>
    public void HaltOverTime(float time) {
        DOTween.To(() => rigidBody.velocity, v => rigidBody.velocity = v, UnityEngine.Vector3.zero, time);
        DOTween.To(() => rigidBody.angularVelocity, v => rigidBody.angularVelocity = v, UnityEngine.Vector3.zero, time);
    }

    public void HaltAngularOverTimeOnly(float time) {
        DOTween.To(() => rigidBody.angularVelocity, v => rigidBody.angularVelocity = v, UnityEngine.Vector3.zero, time);
    }

    /// <summary>
    /// Encodes a pose as a unit vector. Any other position, such as Straight, maps to zero.
    /// </summary>
    Vector3 GetFlipperPosition(Position p) {
        switch (p) {
            case Position.Up:
                return Vector3.forward;
            case Position.Down:
                return Vector3.back;
            case Position.Forward:
                return Vector3.right;
            case Position.Back:
                return Vector3.left;
            case Position.Raised:
                return Vector3.up;
            case Position.Lowered:
                return Vector3.down;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Up gives 1, Down gives -1, and every other position gives 0.
    /// </summary>
    float GetTailPosition(Position p) {
        switch (p) {
            case Position.Up:
                return 1;
            case Position.Down:
                return -1;
        }
        return 0;
    }
    /// <summary>
    /// Only queues the stroke; its forces start in the next FixedUpdate.
    /// </summary>
    public void PerformPositionAction(PositionAction positionAction) {
        positionActionsToPerform.Add(positionAction);
    }
    /// <summary>
    /// Flipper tweens are not tracked, so a new move runs alongside any unfinished tween on the
    /// same field.
    /// </summary>
    public void MoveLeftFlipperPosition(Position position, float time) {
        DOTween.To(() => leftFlipperPosition, t => leftFlipperPosition = t, GetFlipperPosition(position), time);
    }
    public void MoveRightFlipperPosition(Position position, float time) {
        DOTween.To(() => rightFlipperPosition, t => rightFlipperPosition = t, GetFlipperPosition(position), time);
    }
    /// <summary>
    /// Stops any earlier tail tween and its pending "not moving" coroutine. Without this, they
    /// could move the tail or clear tailMoving in the middle of this new move.
    /// </summary>
    public void MoveTailPosition(Position position, float time) {
        if (stopTailMovingFlag != null) {
            StopCoroutine(stopTailMovingFlag);
        }
        if (tailTween != null) {
            tailTween.Kill();
        }
        tailMoving = true;
        // A down-swipe is flagged only when the tail starts fully up (exactly 1) and heads to
        // Straight or Down. The start time and duration are recorded for the distribution curve.
        if (tailPosition == 1 && (position == Position.Straight || position == Position.Down)) {
            tailMovingDownFromUp = true;
            tailMovingDownFromUpStartTime = Time.time;
            tailMovingDownFromUpTotalTime = time;
        }
        // The tween drives tailPosition, and its completion starts the delayed clear of
        // tailMoving.
        tailTween = DOTween.To(() => tailPosition, t => tailPosition = t, GetTailPosition(position), time).OnComplete(() => {
            stopTailMovingFlag = StartCoroutine(WaitSomeFramesAndMarkTailAsNotMoving());
        });
    }

    /// <summary>
    /// The two null yields keep tailMoving true for two more frames after the tween ends. During
    /// them, the normalized swipe time passes 1.
    /// </summary>
    IEnumerator WaitSomeFramesAndMarkTailAsNotMoving() {
        yield return null;
        yield return null;
        tailMoving = false;
        tailMovingDownFromUp = false;
    }

    /// <summary>
    /// Extreme poses move a full unit along their axis and other poses half a unit: a non-extreme
    /// Up targets (0,0.5).
    /// </summary>
    public void MoveBodyPosition(Position position, float time) {
        Vector2 movePos;
        // position is replaced by the value IsExtremePosition returns through out, and the
        // returned flag picks the magnitude.
        bool extreme = position.IsExtremePosition(out position);
        float multiplier = extreme ? 1 : 0.5f;
        switch(position) {
            // The Vector3 targets convert implicitly to Vector2 and drop z. Vertical bends live in
            // y and sideways bends in x.
            case Position.Up: movePos = UnityEngine.Vector3.up * multiplier;
                break;
            case Position.Down: movePos = UnityEngine.Vector3.down * multiplier;
                break;
            case Position.Left: movePos = UnityEngine.Vector3.left * multiplier;
                break;
            case Position.Right: movePos = UnityEngine.Vector3.right * multiplier;
                break;
            default: movePos = UnityEngine.Vector3.zero;
                break;
        }
        DOTween.To(() => bodyPosition, t => bodyPosition = t, movePos, time);
    }
    public void MoveJawPosition(Position position, float time) {
        float target;
        // Only Open sets the jaw target to 1; every other position closes it.
        if (position == Position.Open) {
            target = 1;
        } else {
            target = 0;
        }
        DOTween.To(() => jawPosition, t => jawPosition = t, target, time);
    }
    public void AddInflationOverTime(float delay, float amount, float time) {
        StartCoroutine(AddInflationRoutine(delay, amount, time));
    }
    /// <summary>
    /// After the delay, adds amount/time of inflation per second at each physics step until time
    /// has elapsed: 0.3 over 1.5 s adds 0.004 per 0.02 s step. It stops early if a negative rate
    /// takes inflation below 0, or if a rate above 1 per second takes it above 1. FixedUpdate
    /// clamps inflation to 0..1 afterwards.
    /// </summary>
    IEnumerator AddInflationRoutine(float delay, float amount, float time) {
        yield return new WaitForSeconds(delay);
        float amountPerSecond = amount / time;
        float elapsedTime = 0;
        while (elapsedTime < time) {
            inflation += amountPerSecond * Time.fixedDeltaTime;
            elapsedTime += Time.fixedDeltaTime;
            if (amountPerSecond < 0) {
                if (inflation < 0) {
                    break;
                }
            } else if (amountPerSecond > 1) {
                if (inflation > 1) {
                    break;
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// The axis is read from the transform now and copied into the coroutine, so the torque stays
    /// on that world axis even as the whale turns.
    /// </summary>
    public void AddRollTorque(float torqueAmount, float time) {
        StartCoroutine(AddTorqueRoutine(transform.forward, torqueAmount, time));
    }

    public void AddYawTorque(float torqueAmount, float time) {
        StartCoroutine(AddTorqueRoutine(transform.up, torqueAmount, time));
    }

    public void AddPitchTorque(float torqueAmount, float time) {
        StartCoroutine(AddTorqueRoutine(transform.right, torqueAmount, time));
    }

    /// <summary>
    /// Adds the torque once immediately and then once after each physics step until time has
    /// elapsed: 1.5 s at a 0.02 s step gives 75 applications. A time of 0 or less adds nothing.
    /// </summary>
    IEnumerator AddTorqueRoutine(Vector3 axis, float torqueAmount, float time) {
        float elapsedTime = 0;
        while (elapsedTime < time) {
            Vector3 torqueVector = axis * torqueAmount;
            rigidBody.AddTorque(torqueVector);
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    public void AddRollTorque(AnimationCurve torqueAmount, float multiplier, float time) {
        StartCoroutine(AddTorqueRoutine(transform.forward, torqueAmount, multiplier, time));
    }

    public void AddYawTorque(AnimationCurve torqueAmount, float multiplier, float time) {
        StartCoroutine(AddTorqueRoutine(transform.up, torqueAmount, multiplier, time));
    }

    public void AddPitchTorque(AnimationCurve torqueAmount, float multiplier, float time) {
        StartCoroutine(AddTorqueRoutine(transform.right, torqueAmount, multiplier, time));
    }

    /// <summary>
    /// Uses the same stepping, with the strength sampled from the curve at elapsed/time (0..1) and
    /// scaled by multiplier.
    /// </summary>
    IEnumerator AddTorqueRoutine(Vector3 axis, AnimationCurve torqueCurve, float multiplier, float time) {
        float elapsedTime = 0;
        while (elapsedTime < time) {
            Vector3 torqueVector = axis * torqueCurve.Evaluate(elapsedTime / time) * multiplier;
            rigidBody.AddTorque(torqueVector);
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }
    
    /// <summary>
    /// ForceMode.Acceleration ignores mass, while the Force variants below are resisted by it.
    /// </summary>
    public void AccelerateForward(float acceleration, float time) {
        StartCoroutine(AccelerateRoutine(transform.forward, acceleration, time, ForceMode.Acceleration));
    }

    public void AccelerateUp(float acceleration, float time) {
        StartCoroutine(AccelerateRoutine(transform.up, acceleration, time, ForceMode.Acceleration));
    }

    public void AddForceForward(float acceleration, float time) {
        StartCoroutine(AccelerateRoutine(transform.forward, acceleration, time, ForceMode.Force));
    }
    public void AddMoveForceForward(AnimationCurve acceleration, float multipler, float time) {
        StartCoroutine(AddMoveForceForwardRoutine(acceleration, multipler, time));
    }
    /// <summary>
    /// Waits on the inner force coroutine and finishes when it does.
    /// </summary>
    public IEnumerator AddMoveForceForwardRoutine(AnimationCurve acceleration, float multipler, float time) {
        yield return StartCoroutine(AccelerateRoutine(transform.forward, acceleration, multipler, time, ForceMode.Force));
    }

    public void AddForceForward(AnimationCurve acceleration, float multipler, float time) {
        StartCoroutine(AccelerateRoutine(transform.forward, acceleration, multipler, time, ForceMode.Force));
    }

    public void AddForceUp(float acceleration, float time) {
        StartCoroutine(AccelerateRoutine(transform.up, acceleration, time, ForceMode.Force));
    }

    /// <summary>
    /// Samples the curve at elapsed/time, so the curve's 0..1 span maps onto the whole stroke.
    /// </summary>
    IEnumerator AccelerateRoutine(Vector3 axis, AnimationCurve accelerationCurve, float multiplier, float time, ForceMode forceMode) {
        float elapsedTime = 0;
        while (elapsedTime < time) {
            Vector3 torqueVector = axis * accelerationCurve.Evaluate(elapsedTime / time) * multiplier;
            rigidBody.AddForce(torqueVector, forceMode);
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator AccelerateRoutine(Vector3 direction, float acceleration, float time, ForceMode forceMode) {
        float elapsedTime = 0;
        while (elapsedTime < time) {
            rigidBody.AddForce(direction * acceleration, forceMode);
            elapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Callback that receives one AffectorInfo vector, the speed or acceleration to scale it by,
    /// and whether it is a force or a direct velocity change.
    /// </summary>
    public delegate void ForceFunction(Vector3 baseForce, float speedOrAcceleration, ForceAffectant affectant);
    /// <summary>
    /// Lets the AffectorInfo adjust both inputs by reference, then clamps acceleration to
    /// ±AccelerationModifierValue in CapValue mode, so a cap of 5 turns 12 into 5. It records that
    /// value, then calls the callback four times: first the acceleration-driven force and direct
    /// parts, then the velocity-driven ones.
    /// </summary>
    private void ApplyAllForces(ForceFunction function, AffectorInfo affectorInfo, float acceleration, float velocity) {
        affectorInfo.ModifyValues(ref velocity, ref acceleration);
        if (affectorInfo.AccelerationModifier == AffectantModifier.CapValue) acceleration = Mathf.Clamp(acceleration, -affectorInfo.AccelerationModifierValue, affectorInfo.AccelerationModifierValue);
        affectorInfo.LastAccelerationUsed = acceleration;
        function(affectorInfo.GetVector(ForceAffector.Acceleration, ForceAffectant.Force), acceleration, ForceAffectant.Force);
        function(affectorInfo.GetVector(ForceAffector.Acceleration, ForceAffectant.Direct), acceleration, ForceAffectant.Direct);
        function(affectorInfo.GetVector(ForceAffector.Velocity, ForceAffectant.Force), velocity, ForceAffectant.Force);
        function(affectorInfo.GetVector(ForceAffector.Velocity, ForceAffectant.Direct), velocity, ForceAffectant.Direct);
    }
    /// <summary>
    /// Clears the wave-height cache once per rendered frame; FixedUpdate may run several times in
    /// between.
    /// </summary>
    void Update() {
        waterHeightCache.Clear();
    }
    /// <summary>
    /// Queries the water surface only when this exact position is not cached.
    /// </summary>
    float GetCachedWaterHeight(Vector3 v) {
        float cachedWaterHeight;
        if (!waterHeightCache.TryGetValue(v, out cachedWaterHeight)) {
            cachedWaterHeight = WaterSurfaceController.GetWaveHeightAt(v, 0f);
            waterHeightCache[v] = cachedWaterHeight;
        }
        return cachedWaterHeight;
    }

    /// <summary>
    /// Local-space inputs are taken first. Acceleration here is still the previous step's value,
    /// because it is recomputed at the end of this method.
    /// </summary>
    void FixedUpdate() {
        localVelocity = transform.InverseTransformDirection(Velocity);
        localAngularVelocity = transform.InverseTransformDirection(AngularVelocity);
        localAcceleration = transform.InverseTransformDirection(Acceleration);
        {
            float breachAt;
            var position = transform.position;
            // The threshold grows linearly with depth. With a percentage of 0.3 it is 0.3 at y =
            // -200 and 0.15 at -100, and at or above y = 0 it is not positive.
            breachAt = -(position.y) / 200 * emergencyBreachAt200mPercentage;
            if (AirInLungs < breachAt) {
                if (OnAirLevelDangerouslyLow != null) {
                    OnAirLevelDangerouslyLow();
                }
            }
        }

        WhalePropertyValues values;
        {
            var position = transform.position;
            // Densities are looked up by depth, the negated height.
            values = whaleProperties.GetWhaleProperties(-position.y);
        }
        // Mass is divided by the whale density at the current lung fill and split evenly over
        // massPoints.Length. Each submerged point gets that share times sea-water density times
        // 9.81 upwards, and its share of mass times 9.81 downwards. Example: mass 1000, density
        // 1000, sea water 1025, four points and multiplier 1 give about +2513.8 and -2452.5, a net
        // +61.3 per point.
        var actualMass = (ActualMass/values.TotalWhaleDensity(airInLungs));
        var buoyantMassPerPoint = actualMass / massPoints.Length;
        var waterBouyantForce = BuoyancyMultiplier * values.seaWaterDensity * buoyantMassPerPoint * 9.81f;
        var airBouyantForce = BuoyancyMultiplier * whaleProperties.AirDensity * buoyantMassPerPoint * 9.81f;
        var gravityForce = BuoyancyMultiplier * (ActualMass / massPoints.Length) * -9.81f;

        int aboveWaterMassPointCount = 0;
        Vector3 averageMassPointPosition = Vector3.zero;
        foreach (var massPointInfo in MassPoints) {
            var massPoint = massPointInfo.transform;

            // A point counts as above water when it is at or over the wave height at its position.
            isAboveWater[massPoint] = massPoint.position.y >= GetCachedWaterHeight(massPoint.position);

            // Counts the submerged points; the total becomes PercentageOfBodyInWater.
            if (!isAboveWater[massPoint]) {
                aboveWaterMassPointCount++;
            }
            averageMassPointPosition += massPoint.position;
            var bouyantForce = !isAboveWater[massPoint] ? waterBouyantForce : airBouyantForce;
            // Above water, the division cancels BuoyancyMultiplier, so the point's gravity share
            // is unscaled.
            var gravity = !isAboveWater[massPoint] ? gravityForce : gravityForce / BuoyancyMultiplier;
            Debug.DrawRay(massPoint.transform.position, Vector3.up * (bouyantForce + gravityForce) / 100, Color.green);
            if (doBouyantForce) {
                rigidBody.AddForceAtPosition(Vector3.up * (bouyantForce + gravity), massPoint.transform.position);
            }
        }
        // A left and a right Forward/Back stroke in the same step run together at
        // multiFlipperForceMultiplier. They are removed so the loop below does not run them again.
        // If either has no table entry, neither is paired.
        PositionAction leftAction = positionActionsToPerform.Find(pa => pa.bodyPart == BodyPart.LeftFlipper && (pa.fromPosition == Position.Forward || pa.fromPosition == Position.Back));
        PositionAction rightAction = positionActionsToPerform.Find(pa => pa.bodyPart == BodyPart.RightFlipper && (pa.fromPosition == Position.Forward || pa.fromPosition == Position.Back));
        if (leftAction != null && rightAction != null && positionActionToMovement.ContainsKey(leftAction) && positionActionToMovement.ContainsKey(rightAction)) {
            positionActionToMovement[leftAction](multiFlipperForceMultiplier);
            positionActionToMovement[rightAction](multiFlipperForceMultiplier);
            positionActionsToPerform.Remove(leftAction);
            positionActionsToPerform.Remove(rightAction);
        }
        // The remaining strokes run at normal strength. Strokes without an entry are dropped when
        // the queue is cleared.
        foreach (var p in positionActionsToPerform) {
            if (positionActionToMovement.ContainsKey(p)) {
                positionActionToMovement[p](1);
            }
        }
        positionActionsToPerform.Clear();

        float velocityZ = localVelocity.z;
        float accelerationZ = localAcceleration.z;
        // Takes the local z of last step's finite-difference acceleration and divides it by
        // Time.deltaTime again: at a 0.02 s step, that is 50 times the acceleration.
        float accelerationZPerSecond = accelerationZ / Time.deltaTime;
        float timeSinceTailSwipe = Time.time - tailMovingDownFromUpStartTime;
        // Swipe torques and forces apply only during a tail move that started fully up, including
        // the two frames after its tween ends.
        if (tailMoving && tailMovingDownFromUp) {
            // Body position and given velocity generate an equal and opposite torque per second per second scaled by acceleration
            ApplyAllForces((f, accOrSpeed, affetant) => {
                // Mathf.Sign returns 1 for 0, so a centred body uses the curve's value at 0, which
                // is 0 for the default linear curve.
                float bodyInfluence = bodyPositionAffectantModifier.Evaluate(Mathf.Abs(bodyPosition.y)) * Mathf.Sign(bodyPosition.y);
                Vector3 newForce = f * tailMoveOnBodyAffectDistribution.Evaluate(timeSinceTailSwipe / tailMovingDownFromUpTotalTime) * accOrSpeed * bodyInfluence;
                if (f != Vector3.zero)
                    upDownTorque = newForce;
                rigidBody.AddRelativeTorque(newForce, affetant == ForceAffectant.Force ? ForceMode.Force : ForceMode.VelocityChange);
            }, bodyTorqueAtFullUpDownBend, accelerationZPerSecond, velocityZ);
            ApplyAllForces((f, accOrSpeed, affetant) => {
                float bodyInfluence = bodyPositionAffectantModifier.Evaluate(Mathf.Abs(bodyPosition.x)) * Mathf.Sign(bodyPosition.x);
                Vector3 newForce = tailMoveOnBodyAffectDistribution.Evaluate(timeSinceTailSwipe / tailMovingDownFromUpTotalTime) * f * accOrSpeed * bodyInfluence;
                rigidBody.AddRelativeTorque(newForce, affetant == ForceAffectant.Force ? ForceMode.Force : ForceMode.VelocityChange);
            }, bodyTorqueAtFullLeftRightBend, accelerationZPerSecond, velocityZ);

            // Opposite tilts add up: left z 1 with right z -1 gives 1, while both up gives 0.
            combinedFlipperPosition = (leftFlipperPosition.z - rightFlipperPosition.z)/2;
            ApplyAllForces((f, accOrSpeed, affetant) => {
                float flipperInfluence = flipperPositionAffectantModifier.Evaluate(Mathf.Abs(combinedFlipperPosition)) * Mathf.Sign(combinedFlipperPosition);
                Vector3 newForce = (f * accOrSpeed * flipperInfluence);
                rigidBody.AddRelativeTorque(newForce, affetant == ForceAffectant.Force ? ForceMode.Force : ForceMode.VelocityChange);
            }, flipperTorqueAtFullUpDownTilt, accelerationZPerSecond, velocityZ);

            ApplyAllForces((f, accOrSpeed, affetant) => {
                // The left force uses left z as it is and the right force negates right z,
                // mirroring the two sides.
                rigidBody.AddRelativeForce(f * accOrSpeed * leftFlipperPosition.z, affetant == ForceAffectant.Force ? ForceMode.Force : ForceMode.VelocityChange);
            }, flipperForceAtFullUpDownTilt, accelerationZPerSecond, velocityZ);
            ApplyAllForces((f, accOrSpeed, affetant) => {
                rigidBody.AddRelativeForce(f * accOrSpeed * -rightFlipperPosition.z, affetant == ForceAffectant.Force ? ForceMode.Force : ForceMode.VelocityChange);
            }, flipperForceAtFullUpDownTilt, accelerationZPerSecond, velocityZ);
        }

        averageMassPointPosition /= MassPointsCount;
        // Submerged points divided by all n+1 points: 3 submerged out of 5 gives 0.6.
        PercentageOfBodyInWater = (float)(aboveWaterMassPointCount) / (float)(MassPointsCount);

        localDragForce = default(Vector3);
        // Each local axis gets a drag of -sign(v)·|v|^power·factor. On z, the moving factor
        // applies when the jaw is fully closed and the tail moves or the whale glides. The
        // backwards factor overrides it whenever local z velocity is negative. Example: v = -2,
        // power 2, factor 10 and fully submerged give +40, which pushes against the backward
        // motion.
        for (int i = 0; i < 3; ++i) {
            linearDragFactorComponent = LinearDragFactor[i];
            if (i == 2) {
                if (jawPosition == 0) {
                    if (tailMoving || Gliding) {
                        linearDragFactorComponent = LinearDragMovingFactor;
                    }
                }
                if (localVelocity[i] < 0) {
                    linearDragFactorComponent = LinearDragBackwardsFactor;
                }
            }
            // Scaling by the submerged fraction removes linear drag entirely when every point is
            // above water.
            linearDragFactorComponent *= PercentageOfBodyInWater;
            localDragForce[i] = -Mathf.Sign(localVelocity[i]) * Mathf.Pow(Mathf.Abs(localVelocity[i]), LinearDragPower) * linearDragFactorComponent;
        }

        Vector3 directionLocalDragForce = transform.TransformDirection(localDragForce);
        if (doDirectionRelativeLinearDrag) {
            rigidBody.AddForce(directionLocalDragForce);
        }
        // Below 0.01 rad/s of spin, the rotation eases towards the rounded Euler angles at
        // snapAdjustDegreesPerSecond: 1 degree per second at a 0.02 s step moves 0.02 degrees per
        // step.
        if (rigidBody.angularVelocity.magnitude < 0.01f) {
            Quaternion lockOnto = Quaternion.Euler(MathTools.RoundTo(rigidBody.rotation.eulerAngles, snapToNearestDegree));
            rigidBody.rotation = Quaternion.RotateTowards(rigidBody.rotation, lockOnto, snapAdjustDegreesPerSecond*Time.deltaTime);
        }
        {
            // Splits velocity into its part along forward and the remainder. The angle between
            // forward and velocity (0..180 degrees) picks the transfer rate.
            var forwardVelocityRemainder = rigidBody.velocity - ForwardVelocity;
            var alongForwardVelocityAngle = Vector3.Angle(transform.forward, rigidBody.velocity);
        {
            // The rate is the curve value times step time times the submerged fraction. It is
            // capped at the remainder's length, so the sideways part shrinks to zero but never
            // reverses.
            float transferRate = velocityTransferedForwardPerSecondByAngle.Evaluate(alongForwardVelocityAngle) * Time.deltaTime * PercentageOfBodyInWater;
            if (forwardVelocityRemainder.magnitude < transferRate) {
                transferRate = forwardVelocityRemainder.magnitude;
            }

            forwardVelocityRemainder -= forwardVelocityRemainder.normalized*transferRate;
            var oldForwardVelocity = ForwardVelocity;
            // The transferred speed is added along the existing forward-axis velocity, so when
            // moving backwards it adds backward speed. With no forward component, the normalized
            // vector is zero and the speed is only removed.
            var newForwardVelocity = oldForwardVelocity+oldForwardVelocity.normalized*transferRate;
            if (doVelocityTransfer)
                rigidBody.velocity = forwardVelocityRemainder + newForwardVelocity;
        }
        // Angular drag
        for (int i = 0; i < 3; ++i) {
            // Angular drag works like linear drag on each local axis, with its own power and
            // factors scaled by AngularDragMultiplier. It is applied as a world-space torque.
            localDragTorque[i] = -Mathf.Sign(localAngularVelocity[i]) * Mathf.Pow(Mathf.Abs(localAngularVelocity[i]), angularDragPower) * angularDragFactor[i] * AngularDragMultiplier;
        }
        Vector3 directionLocalDragTorque = transform.TransformDirection(localDragTorque);
        if (doDirectionRelativeAngularDrag) {
            rigidBody.AddTorque(directionLocalDragTorque);
        }
            {
                velocity = Velocity;
                // Finite difference of velocity between consecutive steps. The first step compares
                // against zero, giving velocity divided by the step time.
                Acceleration = (velocity - oldVelocity) / Time.deltaTime;
                acceleration = Acceleration;
                oldVelocity = velocity;
                speed = velocity.magnitude;
            }
        }
        {
            angularVelocity = AngularVelocity;
            AngularAcceleration = (angularVelocity - oldAngularVelocity) / Time.deltaTime;
            angularAcceleration = AngularAcceleration;
            oldAngularVelocity = angularVelocity;
            // An open jaw inflates in proportion to forward speed: jaw 1, 10 m/s, rate 0.1 and a
            // 0.02 s step add 0.02. Swimming backwards with the jaw open deflates. The sum is
            // clamped to 0..1.
            inflation = UnityEngine.Mathf.Clamp01(inflation + jawPosition * velocityZ * jawInflationPerVelocityPerSecond * Time.deltaTime);
            // Only a fully closed jaw lets inflation decay. It moves smoothly towards 0 with a 3 s
            // smoothing time and keeps inflationVelocity as carried state.
            if (jawPosition == 0 && inflation > 0) {
                inflation = Mathf.SmoothDamp(inflation, 0, ref inflationVelocity, 3);
                inflation = UnityEngine.Mathf.Clamp01(inflation);
            }
        }
    }
}
