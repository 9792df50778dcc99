/*
 * Turns console text commands into camera yaw, pitch and field-of-view targets, then eases the
 * rig's local rotation and every listed camera's field of view toward them each frame. Start
 * subscribes the handler to both ConsoleController events, and OnDestroy removes it again. The
 * handler only writes target fields (targetDirRotation, targetAzmuthRotation, targetFOV,
 * lookAtTarget) and may start a DOTween sweep. Update reads those fields, applies the pitch timer,
 * function keys and target tracking, adds distance-based curve offsets and interpolates toward the
 * result.
 */
using UnityEngine;
using System;
using DG.Tweening;
using FullSerializer;
using ExtraMath;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;

public class CameraLookCommands : MonoBehaviour
{
    /// <summary>
    /// The handler matches these phrases with CommandTools.IsCloseToCommand, and several spellings
    /// lead to the same yaw. The compass groups map to eight yaws 45 degrees apart, with north at
    /// 0.
    /// </summary>
    public const string LookNorthCommand1 = "Look North";
    public const string LookNorthCommand2 = "Look N";
    public const string LookNorthEastCommand1 = "Look North East";
    public const string LookNorthEastCommand2 = "Look East North";
    public const string LookNorthEastCommand3 = "Look NE";
    public const string LookNorthEastCommand4 = "Look EN";
    public const string LookEastCommand1 = "Look East";
    public const string LookEastCommand2 = "Look E";
    public const string LookSouthEastCommand1 = "Look South East"; 
    public const string LookSouthEastCommand2 = "Look East South";
    public const string LookSouthEastCommand3 = "Look SE";
    public const string LookSouthEastCommand4 = "Look ES";
    public const string LookSouthCommand1 = "Look South";
    public const string LookSouthCommand2 = "Look S";
    public const string LookSouthWestCommand1 = "Look South West";
    public const string LookSouthWestCommand2 = "Look West South";
    public const string LookSouthWestCommand3 = "Look SW";
    public const string LookSouthWestCommand4 = "Look WS";
    public const string LookWestCommand1 = "Look West";
    public const string LookWestCommand2 = "Look W";
    public const string LookNorthWestCommand1 = "Look North West";
    public const string LookNorthWestCommand2 = "Look West North";
    public const string LookNorthWestCommand3 = "Look NW";
    public const string LookNorthWestCommand4 = "Look WN";
    public const string LookUpCommand1 = "Look Up";
    public const string LookUpCommand2 = "Look U";
    public const string LookDownCommand1 = "Look Down";
    public const string LookDownCommand2 = "Look D";
    public const string LookStraightCommand1 = "Look Straight";
    public const string LookStraightCommand2 = "Look STR";
    public const string LookRightCommand1 = "Look RIGHT";
    public const string LookRightCommand2 = "Look R";
    public const string LookLeftCommand1 = "Look LEFT";
    public const string LookLeftCommand2 = "Look L";
    public const string LookForwardCommand1 = "Look FORWARD";
    public const string LookForwardCommand2 = "Look FORE";
    public const string LookForwardCommand3 = "Look F";
    public const string LookBehindCommand2 = "Look BACKWARDS";
    public const string LookBehindCommand3 = "Look BACK";
    public const string LookBehindCommand4 = "Look B";
    public const string LookLookCommand1 = "Look Around";

    /// <summary>
    /// Element 0 drives the field-of-view easing and every other camera copies its value each
    /// frame, so the array needs at least one entry.
    /// </summary>
    public Camera[] cams;

    /// <summary>
    /// Yaw target in degrees for the local Y rotation; Start sets it to 145. Left and right never
    /// wrap it, so it can leave 0 to 360, which Mathf.LerpAngle tolerates.
    /// </summary>
    public float targetDirRotation;
    /// <summary>
    /// Pitch target for the local X rotation; negative values tilt up, so Look Up uses -45 and Look
    /// Down uses 45.
    /// </summary>
    float targetAzmuthRotation;

    /// <summary>
    /// While true, Update recomputes the yaw from the current target each frame, replacing any yaw
    /// a command sets.
    /// </summary>
    bool lookAtTarget = false;
	
	/// <summary>
	/// The look-around tween, kept so that a later command can kill it before it finishes.
	/// </summary>
	DG.Tweening.Tweener sweepTween;

    /// <summary>
    /// Seconds left before Update resets the pitch to normalAzmuth; Up and Down set it to
    /// lookUpDownTime, and Update subtracts the frame time.
    /// </summary>
    float timeToStraight;

    public float lookUpDownTime = 7;

    /// <summary>
    /// Toggled with F6; while it is set, Update pins the pitch to -90, above every other pitch
    /// source.
    /// </summary>
    bool alwaysLookUp;

	/// <summary>
	/// These rates are multiplied by Time.deltaTime to form each frame's interpolation fraction; at
	/// 60 fps a dampening of 2 closes about 3.3 percent of the remaining gap per frame.
	/// </summary>
	public float lookUpDownDampening = 1;
	public float lookDirDampening = 2;
	public float fovDampening = 0.5f;
	public float normalFOV = 60;
	public float lookaroundFOV = 120;
	public float normalAzmuth = 5;
	
	/// <summary>
	/// Sampled at the player's distance to the current target and added to the yaw and pitch
	/// targets; the default flat-zero curves add nothing.
	/// </summary>
	[SerializeField] AnimationCurve directionOffsetBasedOnDistanceToTarget = AnimationCurve.Linear(0, 0, 1, 0);
	[SerializeField] AnimationCurve azmuthOffsetBasedOnDistanceToTarget = AnimationCurve.Linear(0, 0, 1, 0);
	
	float targetFOV = 60;

    /// <summary>
    /// Pitch held for as long as F5 is down.
    /// </summary>
    public float upAngleOnCameraButtonPress = -25;

	// Use this for initialization
	void Start ()
    {
        ConsoleController.OnFunctionCall += new Func<string, int, ConsoleCallbackResult>(ConsoleController_OnFunctionCall);
        ConsoleController.OnFunctionCallFromFunction += new Func<string, int, ConsoleCallbackResult>(ConsoleController_OnFunctionCall);

        targetFOV = normalFOV;

        targetDirRotation = 145;
    }

	void OnDestroy()
	{
		ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
		ConsoleController.OnFunctionCallFromFunction -= ConsoleController_OnFunctionCall;
	}

    /// <summary>
    /// Runs every branch in sequence instead of stopping at the first match, so when a string
    /// matches several phrases, a later branch that writes the same field wins. Returns Handled
    /// when any branch matched, with this component as the handler.
    /// </summary>
    ConsoleCallbackResult ConsoleController_OnFunctionCall(string raw, int timestamp)
    {
        var handled = ConsoleCallbackCommand.NotHandled;

        if (CommandTools.IsCloseToCommand(raw, LookNorthCommand1) || 
            CommandTools.IsCloseToCommand(raw, LookNorthCommand2))
        {
                targetDirRotation = 0f;
                handled = ConsoleCallbackCommand.Handled;
        }

        if (CommandTools.IsCloseToCommand(raw, LookNorthEastCommand1) || 
            CommandTools.IsCloseToCommand(raw, LookNorthEastCommand2) ||
            CommandTools.IsCloseToCommand(raw, LookNorthEastCommand3) ||
            CommandTools.IsCloseToCommand(raw, LookNorthEastCommand4))
        {
            targetDirRotation = 45f;
            handled = ConsoleCallbackCommand.Handled;
        }



        if (CommandTools.IsCloseToCommand(raw, LookEastCommand1) || 
            CommandTools.IsCloseToCommand(raw, LookEastCommand2))
        {
                targetDirRotation = 90f;
                handled = ConsoleCallbackCommand.Handled;
        }

        if (CommandTools.IsCloseToCommand(raw, LookSouthEastCommand1) ||
            CommandTools.IsCloseToCommand(raw, LookSouthEastCommand2) ||
            CommandTools.IsCloseToCommand(raw, LookSouthEastCommand3) ||
            CommandTools.IsCloseToCommand(raw, LookSouthEastCommand4))
        {
            targetDirRotation = 135f;
            handled = ConsoleCallbackCommand.Handled;
        }

        
        

        if (CommandTools.IsCloseToCommand(raw, LookSouthCommand1) ||
            CommandTools.IsCloseToCommand(raw, LookSouthCommand2))
        {
                targetDirRotation = 180f;
                handled = ConsoleCallbackCommand.Handled;
        }

        if (CommandTools.IsCloseToCommand(raw, LookSouthWestCommand1) ||
            CommandTools.IsCloseToCommand(raw, LookSouthWestCommand2) ||
            CommandTools.IsCloseToCommand(raw, LookSouthWestCommand3) ||
            CommandTools.IsCloseToCommand(raw, LookSouthWestCommand4))
        {
            targetDirRotation = 225f;
            handled = ConsoleCallbackCommand.Handled;
        }


        if (CommandTools.IsCloseToCommand(raw, LookWestCommand1) ||
            CommandTools.IsCloseToCommand(raw, LookWestCommand2))
        {
                targetDirRotation = 270f; 
                handled = ConsoleCallbackCommand.Handled;
                
        }

        if (CommandTools.IsCloseToCommand(raw, LookNorthWestCommand1) ||
            CommandTools.IsCloseToCommand(raw, LookNorthWestCommand2) ||
            CommandTools.IsCloseToCommand(raw, LookNorthWestCommand3) ||
            CommandTools.IsCloseToCommand(raw, LookNorthWestCommand4))
        {
                targetDirRotation = 315f;
                handled = ConsoleCallbackCommand.Handled;
                
        }

        // Only the eight compass branches can have set handled at this point, so only they end
        // target tracking here. The pitch and relative-turn commands below leave lookAtTarget as
        // it was.
        if (handled == ConsoleCallbackCommand.Handled)
        {
            lookAtTarget = false;
        }

        if (CommandTools.IsCloseToCommand(raw, LookUpCommand1) 
            || CommandTools.IsCloseToCommand(raw, LookUpCommand2))
        {
            targetAzmuthRotation = -45;
            // Holds this pitch for lookUpDownTime seconds; after that, Update restores
            // normalAzmuth.
            timeToStraight = lookUpDownTime;
            handled = ConsoleCallbackCommand.Handled;

        }

        if (CommandTools.IsCloseToCommand(raw, LookDownCommand1)
            || CommandTools.IsCloseToCommand(raw, LookDownCommand2))
        {
            targetAzmuthRotation = 45;
            timeToStraight = lookUpDownTime;
            handled = ConsoleCallbackCommand.Handled;
        }

        if (CommandTools.IsCloseToCommand(raw, LookStraightCommand1)
            || CommandTools.IsCloseToCommand(raw, LookStraightCommand2))
        {
            targetAzmuthRotation = 0;
            handled = ConsoleCallbackCommand.Handled;
        }

        // Step size for relative turns, giving 16 steps per full circle.
        float incAmount = 22.5f;

        if (CommandTools.IsCloseToCommand(raw, LookLeftCommand1)
        || CommandTools.IsCloseToCommand(raw, LookLeftCommand2))
        {
            // Turns by one step and then snaps to the 22.5-degree grid. From the starting yaw of
            // 145 this gives 122.5, and 122.5 / 22.5 ≈ 5.44 rounds to 5, so the yaw becomes 5 ×
            // 22.5 = 112.5.
            targetDirRotation -= incAmount;
            targetDirRotation = Mathf.Round(targetDirRotation / incAmount) * incAmount;
            handled = ConsoleCallbackCommand.Handled;
        }

        if (CommandTools.IsCloseToCommand(raw, LookRightCommand1)
        || CommandTools.IsCloseToCommand(raw, LookRightCommand2))
        {
            // Uses the same grid as left: 145 + 22.5 = 167.5, and 167.5 / 22.5 ≈ 7.44 rounds to 7,
            // giving 157.5.
            targetDirRotation += incAmount;
            targetDirRotation = Mathf.Round(targetDirRotation / incAmount) * incAmount;
            handled = ConsoleCallbackCommand.Handled;
        }

        if (CommandTools.IsCloseToCommand(raw, LookForwardCommand1)
        || CommandTools.IsCloseToCommand(raw, LookForwardCommand2)
        || CommandTools.IsCloseToCommand(raw, LookForwardCommand3))
        {
            // Takes the player's world yaw and snaps it to the grid; a yaw of 100 gives 100 / 22.5
            // ≈ 4.44, which rounds to 4, so the result is 4 × 22.5 = 90.
            targetDirRotation = WhalePlayer.PlayerInstance.transform.eulerAngles.y;
            targetDirRotation = Mathf.Round(targetDirRotation / incAmount) * incAmount;

            handled = ConsoleCallbackCommand.Handled;

        }

        if (CommandTools.IsCloseToCommand(raw, LookBehindCommand2)
        || CommandTools.IsCloseToCommand(raw, LookBehindCommand3)
        || CommandTools.IsCloseToCommand(raw, LookBehindCommand4))
        {
            // Adds half a turn and wraps before snapping, so a player yaw of 100 gives 280, which
            // snaps to 12 × 22.5 = 270.
            targetDirRotation = (WhalePlayer.PlayerInstance.transform.eulerAngles.y + 180) % 360;
            targetDirRotation = Mathf.Round(targetDirRotation / incAmount) * incAmount;

            handled = ConsoleCallbackCommand.Handled;

        }


        // Spaces are stripped before this test, so both the spaced and unspaced forms match. The
        // test is case-sensitive, so only uppercase input passes.
        if (raw.Replace(" ", "").StartsWith("LOOKATTARGET"))
        {
            lookAtTarget = true;
            handled = ConsoleCallbackCommand.Handled;

        }
        else if (raw.StartsWith("LOOKAT") || raw.StartsWith("LOOK AT"))
        {
            string targetName = "";
            if (raw.StartsWith("LOOKAT"))
            {
                targetName = raw.Substring("LOOKAT".Length);
            }

            if (raw.StartsWith("LOOK AT"))
            {
                targetName = raw.Substring("LOOK AT".Length);
            }

            // The command counts as handled, and tracking starts, only when FindTargetAndSet
            // returns true for that name.
            if(TargetController.FindTargetAndSet(targetName))
            {
                lookAtTarget = true;
                handled = ConsoleCallbackCommand.Handled;

            }
        }

        // Any handled command restores the normal field of view and stops a running sweep.
        // Kill(false) does not complete the tween, so its OnComplete never runs, which is why the
        // field of view is reset here instead.
        if (handled == ConsoleCallbackCommand.Handled)
        {
            targetFOV = normalFOV;

            if (sweepTween != null)
            {
                sweepTween.Kill(false);
            }
        }


        // Look-around comes after the kill above, so it is not cancelled by itself; a sweep still
        // running is killed here, so only the new one turns the view.
        if (CommandTools.IsCloseToCommand(raw, LookLookCommand1)) //look around
        {
            if (sweepTween != null)
            {
                sweepTween.Kill(false);
            }
            targetFOV = lookaroundFOV;
            // Tweens the yaw from its value at the start to one full turn past it over 15 seconds,
            // with the wide view in place meanwhile. The OnComplete restores normalFOV only when
            // the sweep runs to the end.
            sweepTween = DOTween.To(() => targetDirRotation, (t) =>
            {
                targetDirRotation = t;
            }, targetDirRotation + 360, 15f).OnComplete(() =>
            {
                targetFOV = normalFOV;
            });

            handled = ConsoleCallbackCommand.Handled;
            // Cleared so that target tracking in Update does not overwrite the yaw the tween is
            // writing.
            lookAtTarget = false;
            

        }

        return new ConsoleCallbackResult { consoleCallbackCommand = handled, handler = this };
    }



    void Update ()
    {
        // timeToStraight starts at 0, so without an Up or Down command it is already negative on
        // the first frame and the pitch sits at normalAzmuth.
        timeToStraight -= Time.deltaTime;

        if (timeToStraight < 0)
        {
            targetAzmuthRotation = normalAzmuth;
        }

        // Lerping by fovDampening × deltaTime moves a fixed fraction of the remaining gap each
        // frame. At 0.5 and 60 fps that is about 0.8 percent, so a change from 60 to 120 eases in
        // over several seconds.
        cams[0].fieldOfView = Mathf.Lerp(cams[0].fieldOfView, targetFOV, fovDampening * Time.deltaTime);


        for (int i = 1; i < cams.Length; i++)
        {
            cams[i].fieldOfView = cams[0].fieldOfView;
        }

        // Checked after the timer reset, so holding F5 overrides it every frame. The always-up
        // toggle below is checked later still and wins over both.
        if (Input.GetKey(KeyCode.F5))
        {
            targetAzmuthRotation = upAngleOnCameraButtonPress;
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            alwaysLookUp = !alwaysLookUp;
        }

        if(alwaysLookUp)
        {
            targetAzmuthRotation = -90;
        }

        if (lookAtTarget && TargetController.CurrentTarget)
        {
			// The vector from the target's focus position to the player, passed through
			// MathTools.SwivelXZ and then used as a 2D vector.
			Vector3 towardsTargetOnXZ = MathTools.SwivelXZ(WhalePlayer.PlayerInstance.transform.position - TargetController.CurrentTarget.FocusPosition);
			
            // The angle to Vector2.down is unsigned, from 0 to 180, and the next line negates it
            // when the angle to Vector2.left exceeds 90. Traces: (0,-1) gives 0, (-1,0) gives 90,
            // (1,0) gives -90 and (0,1) gives 180.
            targetDirRotation = Vector2.Angle(Vector2.down, towardsTargetOnXZ);
            targetDirRotation *= Vector2.Angle(Vector2.left, towardsTargetOnXZ) > 90 ? -1 : 1; 
        }


		
		// With no current target, both offset curves are evaluated at 1e9.
		float distanceToTarget = 1e9f;
		
		if(TargetController.CurrentTarget != null)
		{
			distanceToTarget = Vector3.Distance(WhalePlayer.PlayerInstance.transform.position, TargetController.CurrentTarget.transform.position);
		}
		
		float controllerDir = targetDirRotation +  directionOffsetBasedOnDistanceToTarget.Evaluate(distanceToTarget);
		float controllerAz = targetAzmuthRotation  + azmuthOffsetBasedOnDistanceToTarget.Evaluate(distanceToTarget);
		
		// The rotation is applied in local space, so the yaw and pitch are relative to the parent
		// transform.
		Vector3 newRot = transform.localEulerAngles;
		
        // LerpAngle goes the shorter way around, so targets such as -22.5 and 337.5 produce the
        // same motion.
        newRot.y = Mathf.LerpAngle(newRot.y, controllerDir, Time.deltaTime * lookDirDampening);
        newRot.x = Mathf.LerpAngle(newRot.x, controllerAz , Time.deltaTime * lookUpDownDampening);

		transform.localEulerAngles = newRot;
		
	}
}
