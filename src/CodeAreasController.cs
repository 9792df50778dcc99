/*
 * Switches the code screen between four areas (console, behaviour editor, behaviour list and log)
 * and turns keys and console commands into those switches. Setting State expands only the matching
 * displays and then raises OnStateChange. Console commands arrive through
 * ConsoleController.OnFunctionCall, which Start subscribes to and OnDestroy unsubscribes from.
 * Leaving the editor with Escape goes through a two-press confirmation that decides whether the
 * code is saved through BehaviourMemory before the console comes back.
 */
using System;
using UnityEngine;

public class CodeAreasController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can reach it from their Start onwards.
    /// </summary>
    public static CodeAreasController instance;

    public enum CodeAreaState
    {
        Console,
        BehaviourEditor,
        BehaviourList,
        Log
    }

    CodeAreaState _state;
    public CodeAreaState State
    {
        get => _state;

        // The setter is private, so only this class changes areas.
        private set
        {
            _state = value;
            Debug.Log("Changing state to " + _state);

            // The queue spot and minimap follow the console, and the single log display stays
            // expanded in every state.
            console.Expanded = _state == CodeAreaState.Console;
            queueSpotDisplay.Expanded = _state == CodeAreaState.Console;
            minimapDisplay.Expanded = _state == CodeAreaState.Console;
            singleLogDisplay.Expanded = true;
            behaviourEditor.Expanded = _state == CodeAreaState.BehaviourEditor;
            behaviourList.Expanded = _state == CodeAreaState.BehaviourList;
            logDisplay.Expanded = _state == CodeAreaState.Log;

            if (OnStateChange != null)
                OnStateChange(_state);
        }
    }

    [SerializeField]
    ConsoleController console;

    [SerializeField]
    BehaviourEditor behaviourEditor;
    public BehaviourEditor BehaviourEditor => behaviourEditor;

    [SerializeField]
    BehaviorList behaviourList;

    [SerializeField]
    LogDisplay logDisplay;
    
    [SerializeField]
    CanvasGroupDisplay singleLogDisplay;
    
    [SerializeField]
    CanvasGroupDisplay minimapDisplay;

    [SerializeField]
    CanvasGroupDisplay queueSpotDisplay;

    LogEntryData unnamedSaveMessageLogData;

    public static event Action<CodeAreaState> OnStateChange;
    public static event Action<string> OnBehaviourEditorEntered;
    public static event Action<string> OnBehaviourEditorExited;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        State = CodeAreaState.Console;
        ConsoleController.OnFunctionCall += ConsoleController_OnFunctionCall;
    }

    void OnDestroy()
    {
        ConsoleController.OnFunctionCall -= ConsoleController_OnFunctionCall;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F3))
        {
            // From any other area F3 returns to the console. From the console it opens the editor
            // directly, without OpenBehaviourEditor, so CloseAttempted is not reset and
            // OnBehaviourEditorEntered is not raised.
            State = State != CodeAreaState.Console ? CodeAreaState.Console : CodeAreaState.BehaviourEditor;
        }

        if(behaviourEditor.Expanded)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                // The checks below read a null func as no stored behaviour of this name to
                // protect.
                FunctionData func = BehaviourMemory.LoadFunction(behaviourEditor.BehaviourName.Trim());
                // The default "NEW BEHAVIOUR" and blank names both count as unnamed; for example "
                // " trims to empty.
                bool unnamed = behaviourEditor.BehaviourName == "NEW BEHAVIOUR" || behaviourEditor.BehaviourName.Trim() == string.Empty;

                // Escape needs two presses when there is a problem. The first press warns and sets
                // CloseAttempted; the next press falls through to the else branch and closes, saving
                // only after the overwrite warning. The checks run in this order: unnamed, then not
                // editable, then overwrite.
                if (!behaviourEditor.CloseAttempted && unnamed)
                {
                    behaviourEditor.CloseAttempted = true;

                    unnamedSaveMessageLogData = Log.AddEntry(LogEntryType.error, "Unnamed function, are you sure you want to delete this?", 5f);
                    behaviourEditor.FocusEditor();
                }
                else if (!behaviourEditor.CloseAttempted && func != null && !func.Editable)
                {
                    behaviourEditor.CloseAttempted = true;

                    unnamedSaveMessageLogData = Log.AddEntry(LogEntryType.error, "You can't name your function \"" + behaviourEditor.BehaviourName.Trim() + "\", press ESC again to close.", 5f);
                    behaviourEditor.FocusEditor();
                }
                else if (!behaviourEditor.CloseAttempted && func != null)
                {
                    behaviourEditor.CloseAttempted = true;

                    unnamedSaveMessageLogData = Log.AddEntry(LogEntryType.error, "You are about to overwrite \"" + behaviourEditor.BehaviourName.Trim() + "\", are you sure you want to do this?", 5f);
                    behaviourEditor.FocusEditor();
                }
                else
                {
                    // Reached on the second press after a warning, or on the first press when no
                    // check applies; either way the editor closes below.
                    behaviourEditor.CloseAttempted = false;
                }

                if(!behaviourEditor.CloseAttempted)
                {
                    // Unnamed and non-editable behaviours are dropped on close. A name that
                    // matches an editable stored behaviour overwrites it once the warning has been
                    // passed. The save uses the untrimmed name and a single parameter name.
                    if (!unnamed && (func == null || func.Editable))
                    {
                        Debug.Log("Saving function " + behaviourEditor.BehaviourName + "\n" + behaviourEditor.BehaviourCode);

                        BehaviourMemory.SaveFunction(behaviourEditor.BehaviourName, behaviourEditor.BehaviourCode, new string[] { behaviourEditor.ParameterName });
                    }

                    // Exit listeners and the function event both get the name as typed, whether or
                    // not it was saved.
                    if(OnBehaviourEditorExited != null)
                        OnBehaviourEditorExited(behaviourEditor.BehaviourName);

                    TBAW_GA_Interface.FireFunctionEvent(TBAW_GA_Interface.FunctionSubType.Closed, behaviourEditor.BehaviourName, behaviourEditor.ParameterName, behaviourEditor.BehaviourCode);

                    State = CodeAreaState.Console;

                    console.ClearField();
                    console.FocusConsole();

                    // The pending warning is expired so it does not stay on screen after the
                    // editor closes.
                    if(unnamedSaveMessageLogData != null)
                    {
                        unnamedSaveMessageLogData.Expire();
                        unnamedSaveMessageLogData = null;
                    }
                }
                else
                {
                    behaviourEditor.ReplaceBehaviourCodeTextNextFrame();
                }
            }
        }
        else if(behaviourList.Expanded)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                State = CodeAreaState.Console;
                console.ClearField();
                console.FocusConsole();
            }
        }
        else if (logDisplay.Expanded)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                State = CodeAreaState.Console;
                console.ClearField();
                console.FocusConsole();
            }
        }
        else if(console.Expanded)
        {
            // While the console is shown, focus is pulled back to it on any frame it has lost it.
            if (!console.HasFocus())
            {
                console.FocusConsole();
            }
        }
    }

    public void OpenBehaviourEditor(string functionName = "")
    {
        Debug.Log("CodeAreaController::OpenBehaviourEditor " + functionName);

        // Clears a warning left over from an earlier session, so the first Escape in this one
        // warns again.
        behaviourEditor.CloseAttempted = false;

        // An empty name opens "NEW BEHAVIOUR", which Escape then treats as unnamed.
        if (functionName == string.Empty)
            functionName = "NEW BEHAVIOUR";

        State = CodeAreaState.BehaviourEditor;
        behaviourEditor.LoadFunction(functionName);
        // Name, parameter and code are read after LoadFunction, so the event reports the behaviour
        // as loaded.
        TBAW_GA_Interface.FireFunctionEvent(TBAW_GA_Interface.FunctionSubType.Open, behaviourEditor.BehaviourName, behaviourEditor.ParameterName, behaviourEditor.BehaviourCode);
        behaviourEditor.FocusFunctionName();

        if (OnBehaviourEditorEntered != null)
            OnBehaviourEditorEntered(behaviourEditor.BehaviourName);
    }

    /// <summary>
    /// Checks for edit, new, list and log commands in that order and acts only on the first match.
    /// Each match returns Handled plus DoNotRefocusConsole and DoNotClearConsole, because another
    /// area now holds the screen. No match returns NotHandled. Either way the result names this
    /// controller as the handler.
    /// </summary>
    private ConsoleCallbackResult ConsoleController_OnFunctionCall(string cmd, int timestamp)
    {
        ConsoleCallbackCommand callbackCommand = ConsoleCallbackCommand.NotHandled;
        string fixedCmd = string.Empty;

        if (Keywords.IsEditBehaviourCommand(cmd, out fixedCmd))
        {
            // fixedCmd comes back from IsEditBehaviourCommand and is passed on trimmed; if it
            // trims to empty, OpenBehaviourEditor falls back to "NEW BEHAVIOUR".
            OpenBehaviourEditor(fixedCmd.Trim());
            callbackCommand = ConsoleCallbackCommand.Handled | ConsoleCallbackCommand.DoNotRefocusConsole | ConsoleCallbackCommand.DoNotClearConsole;
        }
        else if (Keywords.IsNewBehaviourCommand(cmd))
        {
            OpenBehaviourEditor();
            callbackCommand = ConsoleCallbackCommand.Handled | ConsoleCallbackCommand.DoNotRefocusConsole | ConsoleCallbackCommand.DoNotClearConsole;
        }
        else if (CommandTools.IsCloseToCommand(cmd, "List Behaviours") ||
            CommandTools.IsCloseToCommand(cmd, "List"))
        {
            State = CodeAreaState.BehaviourList;
            callbackCommand = ConsoleCallbackCommand.Handled | ConsoleCallbackCommand.DoNotRefocusConsole | ConsoleCallbackCommand.DoNotClearConsole;

        }
        else if (CommandTools.IsCloseToCommand(cmd, "Log") ||
            CommandTools.IsCloseToCommand(cmd, "Show Log"))
        {
            State = CodeAreaState.Log;
            callbackCommand = ConsoleCallbackCommand.Handled | ConsoleCallbackCommand.DoNotRefocusConsole | ConsoleCallbackCommand.DoNotClearConsole;

        }

        var callbackResult = new ConsoleCallbackResult();

        callbackResult.consoleCallbackCommand = callbackCommand;
        callbackResult.handler = this;

        return callbackResult;
    }
}
