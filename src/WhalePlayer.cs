/*
 * Runs the player whale: the enabled instance makes itself the static singleton in Awake, and
 * static helpers such as Position and DistanceTo read that instance. Start hangs invisible view
 * targets ahead of the whale and on it, and subscribes to console and low-air events. It then
 * waits one frame before it queues the optional start behaviour and starts the periodic metric
 * routine. Console input passes through two handlers. The early one handles "follow", which copies
 * the behaviour an automated whale repeats, and "stop". The late one compiles any other command as
 * whale code and queues it if it is a one-line call. While air is low, a countdown forces an
 * emergency breach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WhalePlayer : MonoBehaviour
{
    public Transform FollowTarget
    {
        get { return followTarget; }
    }

    public Transform StomachModel
    {
        get { return whaleStomachModel; }
    }

    public WhaleStomach Stomach
    {
        get { return whaleStomach; }
    }

    public Transform LungModel
    {
        get { return whaleLungModel; }
    }

    public WhaleLungs Lung
    {
        get { return whaleLung; }
    }

    /// <summary>
    /// Set only by Awake on an enabled component, so it stays null until that Awake has run.
    /// </summary>
    public static WhalePlayer PlayerInstance { get; private set; }
    /// <summary>
    /// Goes through Position and so EditorSafeInstance, which means in play mode PlayerInstance
    /// must already be set or this throws.
    /// </summary>
    public static float DistanceTo (Transform target)
    {
        return Vector3.Distance(Position, target.position);
    }
    
    public static float DistanceTo (Vector3 target)
    {
        return Vector3.Distance(Position, target);
    }

    [SerializeField] private WhaleBody whaleBody;
    public WhaleBody Body { get { return whaleBody; } }
    [SerializeField] private WhaleCodeInterpreter whaleMind;
    public WhaleCodeInterpreter Mind { get { return whaleMind; } }
    [SerializeField] private WhalePhysics whalePhysics;
    public WhalePhysics Physics { get { return whalePhysics; } }
    [SerializeField] [Multiline(6)] private string startBehaviour;
    [SerializeField] private bool playStartBehaviour;

    public static ViewTarget ViewTarget { get; private set; }

    [Header("Exernal Object References")]
    [SerializeField] private Transform followTarget;
    [SerializeField] private Transform whaleStomachModel;
    [SerializeField] private WhaleStomach whaleStomach;
    [SerializeField] private Transform whaleLungModel;
    [SerializeField] private WhaleLungs whaleLung;

    [SerializeField] private float nearViewTargetDistance = 8.0f;
    [SerializeField] private float mediumViewTargetDistance = 20.0f;
    [SerializeField] private float farViewTargetDistance = 30.0f;

    [SerializeField] private float emergencyBreachTime = 5.0f;
	private float emergencyBreachTimeRemaining = 0.0f;

    /// <summary>
    /// Searches the scene on every access, whether or not the game is playing.
    /// </summary>
    public static WhalePlayer EditorInstance
    {
        get { return FindObjectOfType<WhalePlayer>(); }
    }

    /// <summary>
    /// In play mode returns the singleton; in edit mode, where Awake has not run, it falls back to
    /// a scene search.
    /// </summary>
    public static WhalePlayer EditorSafeInstance
    {
        get { return Application.isPlaying ? PlayerInstance : FindObjectOfType<WhalePlayer>(); }
    }

    public static Vector3 Position
    {
        get { return EditorSafeInstance.transform.position; }
    }
    
    private void Awake ()
    {
        // Only an enabled component claims the singleton; a second enabled one logs the error and
        // still overwrites it, so the last Awake wins.
        if (enabled)
        {
            if (PlayerInstance)
            {
                Debug.LogError(
                    "PlayerInstance is already set! Please ensure that the WhalePlayer script is disabled on the prefab, but enabled in the scene! (why? because AI whales need to instansiate from the player whale but they need the WhalePlayer script disabled)\n" +
                    "I'd make it so that the AI whale would delete the player script automatically but this meant that the WhalePlayer Instance would be set up a frame late and this breaks a lot of thing... I'm sure it's fixable but it'll take time nad this is the workaround for now");
            }

            PlayerInstance = this;
        }

        // Runs whether or not this component claimed the singleton.
        Mind.CanSeeInvisibleTargets = false;
    }

    private IEnumerator Start ()
    {
		{
			// Each target is parented to the whale at a fixed local z offset, so it stays that far
			// ahead as the whale turns; with defaults the three sit 8, 20 and 30 units ahead.
			GameObject nearGo = new GameObject("Forward Target Near");
			nearGo.transform.parent = transform;
			nearGo.transform.localPosition = new Vector3(0, 0, nearViewTargetDistance);
			ViewTarget viewTarget = nearGo.AddComponent<ViewTarget>();
			viewTarget.TargetName = "___PLAYER_FORWARD_NEAR___";
			viewTarget.isInvisible = true;
		}

		{
			GameObject farGo = new GameObject("Forward Target Medium");
			farGo.transform.parent = transform;
			farGo.transform.localPosition = new Vector3(0, 0, mediumViewTargetDistance);
			ViewTarget viewTarget = farGo.AddComponent<ViewTarget>();
			viewTarget.TargetName = "___PLAYER_FORWARD_MEDIUM___";
			viewTarget.isInvisible = true;
		}

		{
			GameObject farGo = new GameObject("Forward Target Far");
			farGo.transform.parent = transform;
			farGo.transform.localPosition = new Vector3(0, 0, farViewTargetDistance);
			ViewTarget viewTarget = farGo.AddComponent<ViewTarget>();
			viewTarget.TargetName = "___PLAYER_FORWARD_FAR___";
			viewTarget.isInvisible = true;
		}
        
        // Static, so it refers to the whale whose Start ran last.
        ViewTarget = gameObject.AddComponent<ViewTarget>();
        ViewTarget.TargetName = "___PLAYER___";
        ViewTarget.isInvisible = true;

        // The same three console subscriptions are removed in OnDestroy, so any added here need a
        // matching removal there.
        ConsoleController.OnFunctionCall += ConsoleController_OnCoreCommandCall;
        ConsoleController.OnFunctionCallFromFunction += ConsoleController_OnCoreCommandCall;
        ConsoleController.OnFunctionCallLate += ConsoleController_OnCoreCommandCallLate;

        Mind.OnWhaleCodeExecutionException += OnWhaleCodeExecutionException;
        // The first time air runs low the countdown starts full, as it does after a forced breach.
        emergencyBreachTimeRemaining = emergencyBreachTime;
        whalePhysics.OnAirLevelDangerouslyLow += OnAirLevelsDangerouslyLow;

        // Waiting a frame lets other components finish their own Start before the start behaviour
        // is compiled and queued.
        yield return null;
        
        if (playStartBehaviour)
        {
				// Compiled from the inspector text; if compilation yields nothing, the source is
				// logged and nothing is queued.
				CompiledFunction autoWhaleFunction = new CompiledFunction(new FunctionData {Name = "Automated Whale Function (" + name + ")", BracedFunctionCode = startBehaviour}, String.Empty);
				
				if (!CompiledFunction.IsNullOrEmpty(autoWhaleFunction))
				{
					whaleMind.QueueFunction(autoWhaleFunction);
				}
				else
				{
					Debug.LogError("Automated whale behaviour did not compile!\n" + startBehaviour);
				}
        }
        
        // Never stops on its own; it ends only when the component or object stops running
        // coroutines.
        StartCoroutine(SendOrientationEveryPeriodRoutine());
    }

    void OnDestroy()
    {
        ConsoleController.OnFunctionCall -= ConsoleController_OnCoreCommandCall;
        ConsoleController.OnFunctionCallFromFunction -= ConsoleController_OnCoreCommandCall;
        ConsoleController.OnFunctionCallLate -= ConsoleController_OnCoreCommandCallLate;
    }

    public void OnWhaleCodeExecutionException(WhaleCodeExecutionException e)
    {
        // Errors reach the on-screen log unless a conversable is listening or a tutorial is
        // running; otherwise they are dropped here.
        if (!ConsoleController.CurrentConversable &&
            !TutorialManager.TutorialPlaying)
        {
            // The latest entry is expired first so the new error shows in its place.
            Log.latestEntry.Expire();
            LogEntryData newEntry = new LogEntryData(LogEntryType.error, e.NiceMessage);
            Log.AddEntry(newEntry, 3.0f);
        }
    }

    private IEnumerator SendOrientationEveryPeriodRoutine()
    {
        while (true)
        {
            // Fires once straight away and then every 5 seconds; Camera.main must exist each time.
            TBAW_GA_Interface.FireMetricEvent(Body, Camera.main.transform);

            yield return new WaitForSeconds(5f);
        }
    }

    private void OnAirLevelsDangerouslyLow()
    {
        // && binds tighter than ||, so each side checks its count before indexing. The name check
        // ignores case, so a breach that is running or is next in the queue keeps the countdown
        // full.
        if (Mind.currentFrameStack.Count > 0 && Mind.currentFrameStack[0].Function.functionName.ToUpper()=="EMERGENCY BREACH" || 
            Mind.nextCommandsQueue.Count > 0 && Mind.nextCommandsQueue[0].functionName.ToUpper() == "EMERGENCY BREACH")
        {
			emergencyBreachTimeRemaining = emergencyBreachTime;
        }
        else
        {
			// Counts down by frame time, so it assumes the event fires every frame while air is
			// low. At 60 fps with the default 5 s, about 300 calls pass before a breach is forced.
			emergencyBreachTimeRemaining -= Time.deltaTime;
        }

        if (emergencyBreachTimeRemaining < 0.0f)
        {
			// Resets before queuing, so the next breach needs a full countdown again.
			emergencyBreachTimeRemaining = emergencyBreachTime;
			
			Mind.ClearAllCommands();
			// Clears everything first, so the breach becomes the only queued work.
			Mind.QueueFunction(new CompiledFunction(new FunctionData() {Name ="Emergency breach", BracedFunctionCode ="Emergency breach"}, String.Empty, true));
        }
    }

	/// <summary>
	/// Written only by the automated whale's repeat event while WaitForTargetToStartFunction is
	/// subscribed.
	/// </summary>
	bool autoWhaleRepeating = false;
	string behaviourToRepeat;
	
	public void OnAutoWhaleFunctionRepeat (string func)
	{
		autoWhaleRepeating = true;
		behaviourToRepeat = func;
	}

    /// <summary>
    /// Clears the player's commands, then listens until the automated whale repeats a function. If
    /// the player gets commands of its own first, the wait ends without copying. It unsubscribes
    /// before it compiles anything, so only one repeat is captured.
    /// </summary>
    private IEnumerator WaitForTargetToStartFunction(WhaleAutomated autoWhale)
    {
        whaleMind.ClearAllCommands();
        
        autoWhaleRepeating = false;
	    behaviourToRepeat = String.Empty;
        
        autoWhale.OnFunctionRepeat += OnAutoWhaleFunctionRepeat;

        // The loop ends on the first repeat, or when anything lands on the player's frame stack or
        // queue.
        while (!autoWhaleRepeating && whaleMind.currentFrameStack.Count == 0 && whaleMind.nextCommandsQueue.Count == 0)
        {
            yield return null;
        }
        
	    autoWhale.OnFunctionRepeat -= OnAutoWhaleFunctionRepeat;
	    
	    // The behaviour is compiled and queued only if a repeat was captured.
	    if (autoWhaleRepeating)
	    {
		CompiledFunction followedWhaleBehaviour = new CompiledFunction(new FunctionData {Name = "Copied from Automated Whale Function (" + name + ")", BracedFunctionCode = behaviourToRepeat}, String.Empty);
		    
		    if (!CompiledFunction.IsNullOrEmpty(followedWhaleBehaviour))
		    {
			whaleMind.QueueFunction(followedWhaleBehaviour);
		    }
		    else
		    {
			Debug.LogError("Behaviour to copy from automated whale did not compile!\n" + behaviourToRepeat);
		    }
	    }
    }

    private ConsoleCallbackResult ConsoleController_OnCoreCommandCall (string command, int timestamp)
    {
        ConsoleCallbackCommand callbackResult = ConsoleCallbackCommand.NotHandled;

        // call relevant whale behaviour follow function
        if (command.ToUpper().StartsWith("FOLLOW"))
        {
            // Substring(6) drops the six letters of the prefix, so "follow Orca" looks up "Orca".
            ViewTarget targetToFollow = ViewTarget.Find(command.Substring(6).Trim(), false);

            // A missing target, or one with no WhaleAutomated above it, leaves the command
            // unhandled here.
            WhaleAutomated autoWhale = targetToFollow == null ? null : targetToFollow.GetComponentInParent<WhaleAutomated>();
            
            if (autoWhale != null)
            {
                StartCoroutine(WaitForTargetToStartFunction(autoWhale));
                callbackResult = ConsoleCallbackCommand.Handled;
            }
        }

        // Checked even after a follow match, so one command can meet both checks.
        if (CommandTools.IsCloseToCommand(command, "Stop"))
        {
            whaleMind.ClearAllCommands();
            callbackResult = ConsoleCallbackCommand.Handled;
        }
        
        // A metric is sent only when this handler took the command.
        if (callbackResult == ConsoleCallbackCommand.Handled) TBAW_GA_Interface.FireConsoleEvent(command, TBAW_GA_Interface.ConsoleSubType.FunctionCall);

        return new ConsoleCallbackResult
        {
            consoleCallbackCommand = callbackResult,
            handler = this
        };
    }

    private ConsoleCallbackResult ConsoleController_OnCoreCommandCallLate (string command, int timestamp)
    {
        ConsoleCallbackCommand callbackResult = ConsoleCallbackCommand.NotHandled;

        try
        {
            // The whole command line is compiled as a function body. A compile error jumps to the
            // catch below and leaves the result NotHandled.
            CompiledFunction compiledFunction = new CompiledFunction(new FunctionData {Name = "Console Command", BracedFunctionCode = command}, String.Empty, true);

            bool isOneLineBodyCommand = compiledFunction.IsOneLineBodyCommand();
            bool isOneLineFunction = compiledFunction.IsOneLineFunction();
            bool isOneLineNonBodyCommand = compiledFunction.IsOneLineNonBodyCommand();

            // Only the three one-line shapes are queued; anything longer compiles but is not run
            // from here.
            if (isOneLineBodyCommand || isOneLineFunction || isOneLineNonBodyCommand)
            {
                whaleMind.QueueFunction(compiledFunction);
                callbackResult = ConsoleCallbackCommand.Handled;

                // One-line non-body commands are queued but send no metric.
                if (isOneLineBodyCommand) TBAW_GA_Interface.FireConsoleEvent(command, TBAW_GA_Interface.ConsoleSubType.BodyCall);
                if (isOneLineFunction) TBAW_GA_Interface.FireConsoleEvent(command, TBAW_GA_Interface.ConsoleSubType.FunctionCall);
            }
        }

        catch (WhaleCodeCompilerException e)
        {
            Debug.LogWarning("Did not compile function " + e.LineNumber + " " + e.Message);
        }

        return new ConsoleCallbackResult
        {
            consoleCallbackCommand = callbackResult,
            handler = this
        };
    }
}
