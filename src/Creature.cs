/*
 * Steers a swimming creature toward a target point each frame and drives its animator. A
 * ViewTarget given through MoveToTarget moves that point; without one, the point stays where it
 * was last set. Update switches between idle and moving speeds by distance, eases the speed, turns
 * the body separately around world up and around its own right axis with eased turn rates, moves
 * it forward, and maps the turn rates and speed onto animator floats.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class Creature : MonoBehaviour, IViewTargetMoverToTarget, IViewTargetStopAtTarget
{
    [SerializeField]
    private Animator creatureAnimator;
    [SerializeField, Range(-1, 1)]
    private float leftRight, upDown;
    [SerializeField, Range(0, 1)]
    private float swimSpeedPercentage;

    private ViewTarget viewTarget;
    [SerializeField]
    private Transform targetPosition;
    private Vector3 targetDirection;
    [SerializeField]
    private bool hasTurningAnimation;
    [SerializeField, Header("Should be automatic")]
    private bool eat;
    [ReadOnly, SerializeField]
    private bool movingToNewTarget = false;
    [SerializeField, Tooltip("Shark transitions into idle when this close to target.")] 
    private float targetIdleDistance = 5f;
    [SerializeField, Tooltip("Shark transitions into moving when this far away from target.")] 
    private float targetMovingDistance = 10f;

    [SerializeField] 
    private float idleSpeed = 1.0f;
    [SerializeField] 
    private float swimSpeed = 3.0f;
    [SerializeField]
    private float idleTurnSpeed = 15;
    [SerializeField]
    private float sharpTurnSpeed = 75;
    
    [SerializeField, ShowIf("hasTurningAnimation", true)]
    private float turnSpeedCenterPoint = 25;
    private float speed;
    private float angleXZ;
    private float anglePitch;
    private float turnSpeedXZ;
    private float turnSpeedPitch;
    
    [SerializeField]
    private bool stopNearTarget;
    private float distanceToTarget;

    public void SetStopNearTargetFlag(bool stopNearT)
    {
        stopNearTarget = stopNearT;
    }

    private void Start()
    {
        if (!targetPosition)
        {
            targetPosition = new GameObject().transform;
            targetPosition.position = transform.position;
        }
        
        // Parenting to this creature and then to nothing keeps the target's world position but
        // leaves it at the scene root, so it does not move with the creature.
        targetPosition.SetParent(transform, true);
        targetPosition.SetParent(null, true);
        targetPosition.name = name + " target";
    }

    private void Update()
    {
        if (viewTarget)
        {
            targetPosition.position = viewTarget.FocusPosition;
        }

        targetDirection = targetPosition.position - transform.position;
        distanceToTarget = targetDirection.magnitude;
        
        // Hysteresis: with the defaults of 5 and 10, a distance between 5 and 10 keeps the
        // previous mode, so the creature does not flicker between idle and swimming at a single
        // threshold.
        if(distanceToTarget < targetIdleDistance)
        {
            movingToNewTarget = false;
        }
        else if(distanceToTarget > targetMovingDistance)
        {
            movingToNewTarget = true;
        }
     
        float moveSpeedMax = movingToNewTarget ? swimSpeed : idleSpeed;
        
        if (stopNearTarget)
        {
            // The speed limit scales from zero at 1 unit to full at three times the limit. For
            // example, a swim speed of 3 gives full speed from 9 units onward, 1.5 at 5 units, and
            // 0 within 1 unit.
            float slowDownEarlyDistanceMax = moveSpeedMax * 3f;
            float slowDownEarlyDistanceMin = 1f;
            
            moveSpeedMax *= Mathf.InverseLerp(slowDownEarlyDistanceMin, slowDownEarlyDistanceMax, distanceToTarget);
        }
        
        speed = Mathf.MoveTowards(speed, moveSpeedMax, 3f * Time.deltaTime);
        // For example, idle 1, swim 3 and a current speed of 2 give 0.5 for the animator's Speed.
        swimSpeedPercentage = Mathf.InverseLerp(idleSpeed, swimSpeed, speed);
        
        angleXZ = Vector2.SignedAngle(MathTools.SwivelXZ(transform.forward), MathTools.SwivelXZ(targetPosition.position - transform.position));
        float basicTurnRate = (movingToNewTarget ? sharpTurnSpeed : idleTurnSpeed) * (angleXZ > 0 ? -1 : 1);
        // Angles up to 2 degrees give no turn, and the turn rate grows linearly to full once the
        // angle reaches the rate's own size. For example, an idle rate of 15 and an angle of 10
        // give (10 - 2) / 13 ≈ 0.62, so about 9.2 degrees per second, eased toward at 30 per
        // second squared.
        float turnRate = Mathf.InverseLerp(2, Mathf.Abs(basicTurnRate), Mathf.Abs(angleXZ));
        turnSpeedXZ = Mathf.MoveTowards(turnSpeedXZ, basicTurnRate * turnRate, 30f * Time.deltaTime);

        transform.Rotate(Vector3.up, turnSpeedXZ * Time.deltaTime, Space.World);

        // Maps the turn speed onto -1..1. With a center point of 25, a turn speed of 25 gives 1,
        // -25 gives -1 and 0 gives 0.
        leftRight = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-turnSpeedCenterPoint, turnSpeedCenterPoint, turnSpeedXZ));

        Vector2 overHeadRotation = MathTools.SwivelXZ(transform.forward);
        // Each vector pairs horizontal length with height, so the signed angle between the forward
        // vector and the target vector measures only the difference in elevation.
        Vector2 forwardRotation = new Vector2(overHeadRotation.magnitude, transform.forward.y);
        Vector2 overHeadRotationToTarget = MathTools.SwivelXZ(targetDirection);
        Vector2 forwardRotationToTarget = new Vector2(overHeadRotationToTarget.magnitude, targetDirection.y);

        anglePitch = Vector2.SignedAngle(forwardRotation, forwardRotationToTarget);

        float basicTurnRatePitch = (movingToNewTarget ? sharpTurnSpeed : idleTurnSpeed) * (anglePitch > 0 ? -1 : 1);
        float turnRatePitch = Mathf.InverseLerp(2, Mathf.Abs(basicTurnRatePitch), Mathf.Abs(anglePitch));
        turnSpeedPitch = Mathf.MoveTowards(turnSpeedPitch, basicTurnRatePitch * turnRatePitch, 30f * Time.deltaTime);

        transform.Rotate(transform.right, turnSpeedPitch * Time.deltaTime, Space.World);
        
        upDown = -Mathf.Lerp(-1, 1, Mathf.InverseLerp(-turnSpeedCenterPoint, turnSpeedCenterPoint, turnSpeedPitch));  

        transform.position += transform.forward * speed * Time.deltaTime;

        if (eat)
        {
            eat = false;
            creatureAnimator.SetTrigger("Eat");
        }
        
        if (hasTurningAnimation)
        {            
            creatureAnimator.SetFloat("LeftRight", leftRight);
            creatureAnimator.SetFloat("UpDown", upDown);
        }
        creatureAnimator.SetFloat("Speed", swimSpeedPercentage);
    }

    public void MoveToTarget(ViewTarget newViewTarget)
    {
        viewTarget = newViewTarget;
        movingToNewTarget = true;
    }

    public void RemoveTarget()
    {
        viewTarget = null;
        // The target is placed on the creature, so the distance drops below targetIdleDistance and
        // the creature settles in idle.
        targetPosition.position = transform.position;
        movingToNewTarget = false;
    }
}
