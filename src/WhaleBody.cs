/*
 * Holds a whale's recorded pose (body, tail, each flipper, jaw) and turns WhaleCommands into
 * animation, physics, sound and an OnWhaleAction event, then records the new pose. DoCommand reads
 * the old pose before overwriting it, so physics actions, sounds and the event all see the
 * previous position. It also exposes the whale's sensor readings (depth, speed, direction, tilt,
 * roll) to the interpreter through the static GetVariable, and links the blowhole's countdown to
 * its bubble sound.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class WhaleBody : MonoBehaviour
{
    [Header("Assisting Controllers")]

    [SerializeField] private WhaleBlowhole blowhole;
    [SerializeField] private WhaleSongController whaleSong;
    [SerializeField] private WhaleAnimatorController animationController = default;
    [SerializeField] private WhaleSounds whaleSounds = default;
    [SerializeField] private WhalePhysics whalePhysics = default;
    [SerializeField] private Transform scaleSensitiveComponents = default;
    [SerializeField] private WaterProperties waterProperties = default;

    /// <summary>
    /// Reset by every tail command.
    /// </summary>
    private int stepsSinceTailCommand = 0;

    private Position tailPosition = Position.Straight;
    private Position bodyPosition = Position.Straight;
    private Position leftFlipperPosition = Position.Straight;
    private Position rightFlipperPosition = Position.Straight;

    /// <summary>
    /// Set to StepTime by each command and decreased every frame; IsBodyActive holds while it is
    /// still at or above zero, roughly one step after the last command.
    /// </summary>
    private float activeTimeRemaining = 0f;

    [Header("Debug Stuff - TODO DELETE")]
    public Vector3 ady = Vector3.zero;
    public Vector3 adyVelocity = Vector3.zero;  

    /// <summary>
    /// Lags jawPosition by one step: DoCommand stores the previous jaw position here, and
    /// JawPositionUpdateRoutine catches it up after StepTime.
    /// </summary>
    private Position oldJawPosition = Position.Closed;
    private Position jawPosition = Position.Closed;
    private Coroutine oldJawPositionCoroutine = null;

    public float StepTime { get { return whalePhysics.StepTime; } }
    /// <summary>
    /// True for one step after a close command that followed an open jaw, until the jaw coroutine
    /// syncs the old position.
    /// </summary>
    public bool IsJawClosing { get { return jawPosition == Position.Closed && oldJawPosition == Position.Open; } }
    public Position JawPosition { get { return jawPosition; } }
    public Position TailPosition { get { return tailPosition; } }
    public Position BodyPosition { get { return bodyPosition; } }
    public Position LeftFlipperPosition { get { return leftFlipperPosition; } }
    public Position RightFlipperPosition { get { return rightFlipperPosition; } }
    /// <summary>
    /// Unlike GetBodyPartPosition, this has no BothFlippers case, so that part returns Undefined
    /// here even when both flippers match.
    /// </summary>
    public Position PositionFor(BodyPart b)
    {
        switch (b)
        {
            case BodyPart.Jaw: return this.JawPosition;
            case BodyPart.Tail: return this.TailPosition;
            case BodyPart.Body: return this.BodyPosition;
            case BodyPart.LeftFlipper: return this.LeftFlipperPosition;
            case BodyPart.RightFlipper: return this.RightFlipperPosition;
            default: return Position.Undefined;
        }
    }
    public bool IsBodyActive { get { return activeTimeRemaining >= 0; } }

    public event Action<PositionAction> OnWhaleAction;
    
    void Start()
    {
        // Stops the bubble sound when the countdown started by StartBubbles ends.
        blowhole.OnBubblesStopped += Blowhole_OnBubblesStopped;
    }

    void Update()
    {
        activeTimeRemaining -= Time.deltaTime;
    }

    public void StartBubbles(float time)
    {
        blowhole.StartBubbling(time);
        whaleSounds.PlayBubbleSound();
    }

    private void Blowhole_OnBubblesStopped()
    {
        whaleSounds.StopBubbleSound();
    }

    /// <summary>
    /// Resolves whale-code sensor names for the caller's body. An unknown name returns null without
    /// consuming the token, so the interpreter can try another source; a known name is consumed and
    /// stored as the variable's raw string. stackVariableRequest is not used here.
    /// </summary>
    public static Variable GetVariable(TokenisedString tokeniser, Func<TokenisedString, Variable> stackVariableRequest, VariableRequesterContext callerContext)
    {
        Variable variable = null;
        switch (tokeniser.PeekTokens(1))
        {
            case "DEPTH":
                float height = WaterSurfaceController.GetWaveHeightAt(callerContext.CallerBody.transform.position);
                // DEPTH is a range, not a point: with a wave height of 10 at the whale, the
                // variable spans 7.5 to 12.5.
                variable = new Variable(Variable.Context.Depth, height - 2.5f, height + 2.5f);
                break;

            case "SPEED":
                variable = new Variable(Variable.Context.Speed, callerContext.CallerBody.whalePhysics.KPH);
                break;

            case "DIRECTION":
                variable = new Variable(Variable.Context.AngleAbsoluteDirection, callerContext.CallerBody.Direction);
                break;

            case "TILT":
                variable = new Variable(Variable.Context.AngleAbsoluteTilt, callerContext.CallerBody.Tilt);
                break;

            case "ROLL":
                variable = new Variable(Variable.Context.AngleAbsoluteRoll, callerContext.CallerBody.Roll);
                break;
        }

        if (variable != null)
        {
            variable.SetRawString(tokeniser.TakeTokens(1));
        }

        return variable;
    }

    public float Roll
    {
        get
        {
            // Wraps the z Euler angle into [-180, 180): 350 becomes -10.
            float reAngle = Mathf.Repeat(transform.eulerAngles.z + 180f, 360f) - 180f;
            return reAngle;
        }
    }

    public float Tilt
    {
        get
        {
            // The x Euler angle is negated before wrapping, so the sign is the reverse of Unity's
            // pitch.
            float reAngle = Mathf.Repeat(-transform.eulerAngles.x + 180f, 360f) - 180f;
            if (Mathf.Abs(reAngle) > 90)
            {
                // Angles past ±90 are folded back toward the horizon so Tilt stays within ±90: 120
                // becomes 60, and -150 becomes -30.
                reAngle = (Mathf.Sign(reAngle) * 180f) - reAngle;
            }
            return reAngle; 
        }
    }

    public float Direction
    {
        get
        {
            // Yaw wrapped into [0, 360).
            return Mathf.Repeat(transform.eulerAngles.y, 360f);
        }
    }

    // Motion

    public void DoHaltCommand()
    {
        whalePhysics.HaltOverTime(StepTime);
    }
    /// <summary>
    /// Stops angular motion over one step, straightens body, tail and both flippers, then tweens
    /// the rotation to Euler (0, 0, 0), since scaling by a zero vector clears every axis.
    /// </summary>
    public void DoFaceNorthCommand()
    {
        whalePhysics.HaltAngularOverTimeOnly(StepTime);

        WhaleCommand cmd = new WhaleCommand();
        cmd.bodyPart = BodyPart.Body;
        cmd.position = Position.Straight;
        DoCommand(cmd);

        cmd = new WhaleCommand();
        cmd.bodyPart = BodyPart.Tail;
        cmd.position = Position.Straight;
        DoCommand(cmd);

        cmd = new WhaleCommand();
        cmd.bodyPart = BodyPart.BothFlippers;
        cmd.position = Position.Straight;
        DoCommand(cmd);

        Vector3 direction = Vector3.ProjectOnPlane(transform.forward, Vector3.up);

        transform.DORotate(Vector3.Scale(transform.eulerAngles, new Vector3(0, 0, 0)), StepTime);
    }
    /// <summary>
    /// Same straightening as DoFaceNorthCommand, but scaling by (0, 1, 0) keeps only yaw: Euler
    /// (10, 90, 5) tweens to (0, 90, 0), leveling the whale without turning it.
    /// </summary>
    public void DoResetCommand()
    {
        whalePhysics.HaltAngularOverTimeOnly(StepTime);

        WhaleCommand cmd = new WhaleCommand();
        cmd.bodyPart = BodyPart.Body;
        cmd.position = Position.Straight;
        DoCommand(cmd);

        cmd = new WhaleCommand();
        cmd.bodyPart = BodyPart.Tail;
        cmd.position = Position.Straight;
        DoCommand(cmd);

        cmd = new WhaleCommand();
        cmd.bodyPart = BodyPart.BothFlippers;
        cmd.position = Position.Straight;
        DoCommand(cmd);

        Vector3 direction = Vector3.ProjectOnPlane(transform.forward, Vector3.up);

        transform.DORotate(Vector3.Scale(transform.eulerAngles,new Vector3(0,1,0)), StepTime);
    }

    public void DoCommand(WhaleCommand cmd)
    {
        animationController.RunAnimation(cmd, StepTime);
        activeTimeRemaining = StepTime;

        // GetBodyPartPosition reports Undefined for BothFlippers when the two differ, so each
        // flipper gets its own action with its own start position.
        if (cmd.bodyPart == BodyPart.BothFlippers && rightFlipperPosition != leftFlipperPosition)
        {
            // When the flippers differ, move each one independently.
            whalePhysics.PerformPositionAction(new PositionAction()
            {
                bodyPart = BodyPart.LeftFlipper,
                fromPosition = GetBodyPartPosition(BodyPart.LeftFlipper),
                toPosition = cmd.position
            });

            whalePhysics.PerformPositionAction(new PositionAction()
            {
                bodyPart = BodyPart.RightFlipper,
                fromPosition = GetBodyPartPosition(BodyPart.RightFlipper),
                toPosition = cmd.position
            });
        }
        else
        {
            whalePhysics.PerformPositionAction(new PositionAction()
            {
                bodyPart = cmd.bodyPart,
                fromPosition = GetBodyPartPosition(cmd.bodyPart),
                toPosition = cmd.position
            });
        }

        // The physics calls below, the tail sound checks and the event still read the pose before
        // this command, so SetPositionBasedOnFinishedCommand must stay the last step.
        if (cmd.bodyPart == BodyPart.Tail)
        {
            stepsSinceTailCommand = 0;
            whalePhysics.MoveTailPosition(cmd.position, StepTime);
        }

        if (cmd.bodyPart == BodyPart.Body)
        {
            whalePhysics.MoveBodyPosition(cmd.position, StepTime);
        }

        if (cmd.bodyPart == BodyPart.Jaw)
        {
            whalePhysics.MoveJawPosition(cmd.position, StepTime);

            // Add small upsurge when opening mouth
            if (this.jawPosition == Position.Closed && cmd.position == Position.Open)
            {
                // Adds an upward push of 0.2 over half a step, only when the jaw goes from closed
                // to open.
                whalePhysics.AddInflationOverTime(0f, 0.2f, StepTime / 2f);
            }

            if (cmd.position == Position.Open)
            {
                whaleSounds.PlayJawOpenSound();
            }

            if (cmd.position == Position.Closed)
            {
                whaleSounds.PlayJawCloseSound();
            }
        }

        if (cmd.bodyPart == BodyPart.LeftFlipper || cmd.bodyPart == BodyPart.BothFlippers)
        {
            whalePhysics.MoveLeftFlipperPosition(cmd.position, StepTime);
        }

        if (cmd.bodyPart == BodyPart.RightFlipper || cmd.bodyPart == BodyPart.BothFlippers)
        {
            whalePhysics.MoveRightFlipperPosition(cmd.position, StepTime);
        }

        if (cmd.bodyPart == BodyPart.LeftFlipper || cmd.bodyPart == BodyPart.RightFlipper || cmd.bodyPart == BodyPart.BothFlippers)
        {
            whaleSounds.PlayFlipperSound();
        }

        // Play tail up/down sounds
        if (tailPosition != Position.Up && cmd.bodyPart == BodyPart.Tail && cmd.position == Position.Up)
        {
            whaleSounds.PlayTailUpSound();
        }

        if (tailPosition != Position.Down && cmd.bodyPart == BodyPart.Tail && cmd.position == Position.Down)
        {
            whaleSounds.PlayTailDownSound();
        }

        // Only a jaw command moves the jaw, so only it restarts the jaw's step.
        if (cmd.bodyPart == BodyPart.Jaw)
        {
            if (oldJawPositionCoroutine != null)
            {
                StopCoroutine(oldJawPositionCoroutine);
            }
            // Restarting the coroutine means only the latest jaw command's step decides when
            // oldJawPosition catches up; the previous jaw position is stored just after the
            // restart.
            oldJawPositionCoroutine = StartCoroutine(JawPositionUpdateRoutine(StepTime));
            oldJawPosition = jawPosition;
        }

        if (OnWhaleAction != null)
        {
            OnWhaleAction(new PositionAction
            {
                bodyPart = cmd.bodyPart,
                fromPosition = GetBodyPartPosition(cmd.bodyPart),
                toPosition = cmd.position
            });
        }

        this.SetPositionBasedOnFinishedCommand(cmd);
    }

    /// <summary>
    /// Ends the IsJawClosing window one step after the last jaw command.
    /// </summary>
    private IEnumerator JawPositionUpdateRoutine(float stepTime)
    {
        yield return new WaitForSeconds(stepTime);
        oldJawPosition = jawPosition;
    }

    private IEnumerable WaitAndDo(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    private void SetPositionBasedOnFinishedCommand(WhaleCommand cmd)
    {
        switch (cmd.bodyPart)
        {
            case BodyPart.Jaw:
                jawPosition = cmd.position;
                break;

            case BodyPart.Tail:
                tailPosition = cmd.position;
                break;

            case BodyPart.Body:
                bodyPosition = cmd.position;
                break;

            case BodyPart.LeftFlipper:
                leftFlipperPosition = cmd.position;
                break;

            case BodyPart.RightFlipper:
                rightFlipperPosition = cmd.position;
                break;

            // Sets both flippers, so they match again after any both-flippers command.
            case BodyPart.BothFlippers:
                leftFlipperPosition = cmd.position;
                rightFlipperPosition = cmd.position;
                break;
        }
    }

    public Position GetBodyPartPosition(BodyPart bodyPart)
    {
        switch (bodyPart)
        {
            case BodyPart.Body:
                return bodyPosition;

            case BodyPart.Tail:
                return tailPosition;

            case BodyPart.LeftFlipper:
                return leftFlipperPosition;

            case BodyPart.RightFlipper:
                return rightFlipperPosition;

            case BodyPart.BothFlippers:
                if (rightFlipperPosition == leftFlipperPosition)
                {
                    return rightFlipperPosition;
                }
                return Position.Undefined;

            case BodyPart.Jaw:
                return jawPosition;

            case BodyPart.Undefined:
                return Position.Undefined;

            default:
                return Position.Undefined;
        }
    }

    /// <summary>
    /// Only the child transform marked scale-sensitive is resized, uniformly on all axes.
    /// </summary>
    public void SetScale(float newScale)
    {
        scaleSensitiveComponents.localScale = Vector3.one * newScale;
    }
}
