/*
 * Runs compiled whale scripts as a small stack machine. Functions wait in nextCommandsQueue. The
 * function being run sits at index 0 of currentFrameStack, with its callers after it. Each frame,
 * Update runs a batch of instructions taken from the top frame; when a function runs out of code
 * its frame is popped, and when the stack is empty the next queued function is stepped in. A
 * WaitStep pauses the batches for the body's step time, and during that pause every frame's
 * stop-when checks are polled so a wait can be cut short. Listeners are told of each change
 * through events that carry the queue and the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

public class WhaleCodeInterpreter : MonoBehaviour, IVariableLibraryWithUnknownContextEvaluation
{
    [SerializeField] WhaleBody whaleBody;
    [SerializeField] WhaleLungs whaleLungs;
    [SerializeField] WhaleSongController songController;
    /// <summary>
    /// Caps each batch at one instruction. It is also switched on at run time by
    /// debugBreakOnInstructionPointer.
    /// </summary>
    [SerializeField] bool oneInstructionPerFrame;
    [SerializeField] bool debugBreakOnInstructionPointer;
    [Header("Instruction Things")]
    [SerializeField] bool resetTailAfterSteps = true;
    /// <summary>
    /// Counts only instructions that do not end the batch. With 10, a loop made only of jumps and
    /// variable sets runs at most 10 instructions per frame instead of holding the frame forever.
    /// </summary>
    [SerializeField] int maxInstructionsPerFrame = 10;

    /// <summary>
    /// Functions waiting to run. They are taken from the front only when the frame stack yields no
    /// instruction.
    /// </summary>
    [ReadOnly] public List<CompiledFunction> nextCommandsQueue = new List<CompiledFunction>();
    /// <summary>
    /// Index 0 is the running frame and later indices are its callers. Variable lookups search the
    /// frames in that order.
    /// </summary>
    [ReadOnly] public List<Frame> currentFrameStack = new List<Frame>();


    public float StepTime
    {
        get
        {
            return whaleBody.StepTime;
        }
    }

    public bool CanSeeInvisibleTargets { get; set; }

    /// <summary>
    /// Builds a new context on each read, so a change to CanSeeInvisibleTargets affects only
    /// contexts built after it.
    /// </summary>
    public VariableRequesterContext VariableRequester
    {
        get
        {
            VariableRequesterContext variableRequesterContext = new VariableRequesterContext();
            variableRequesterContext.CallerBody = whaleBody;
            variableRequesterContext.CanSeeInvisibleTargets = CanSeeInvisibleTargets;
            return variableRequesterContext;
        }
    }

    /// <summary>
    /// Both this property and the next one return true when the stack is empty. Otherwise they test
    /// the running frame's function.
    /// </summary>
    public bool CurrentCommandCalledFromConsole
    {
        get
        {
            return this.currentFrameStack.Count == 0 || currentFrameStack[0].Function.IsConsoleCommand;
        }
    }

    public bool CurrentCommandCalledFromWithinAFunction
    {
        get
        {
            return this.currentFrameStack.Count == 0 || !currentFrameStack[0].Function.IsConsoleCommand;
        }
    }

    /// <summary>
    /// Returns -1 when no frame is running.
    /// </summary>
    public int CurrentInstructionUniqueID
    {
        get
        {
            return this.currentFrameStack.Count > 0 ? this.currentFrameStack[0].Function.UniqueID : -1;
        }
    }

    public CompiledFunction CurrentFunction
    {
        get
        {
            return this.currentFrameStack.Count != 0 ? this.currentFrameStack[0].Function : null;
        }
    }

    /// <summary>
    /// Every one of these events passes the interpreter's own queue and stack lists, so listeners
    /// see their state at the moment of the call.
    /// </summary>
    public event Action<List<CompiledFunction>, List<Frame>> OnFunctionQueued;
    public event Action<List<CompiledFunction>, List<Frame>> OnFunctionEntered;
    public event Action<List<CompiledFunction>, List<Frame>> OnFunctionInstructionPointerChange;
    public event Action<List<CompiledFunction>, List<Frame>> OnFunctionExited;
    public event Action OnClearAllCommands;
    public event Action<WhaleCodeExecutionException> OnWhaleCodeExecutionException;


    /// <summary>
    /// Each Fire helper invokes its event only when it has at least one subscriber.
    /// </summary>
    private void FireOnFunctionQueued()
    {
        if (OnFunctionQueued != null)
        {
            OnFunctionQueued(nextCommandsQueue, currentFrameStack);
        }
    }

    private void FireOnFunctionEntered()
    {
        if (OnFunctionEntered != null)
        {
            OnFunctionEntered(nextCommandsQueue, currentFrameStack);
        }
    }

    private void FireOnFunctionInstructionPointerChange()
    {
        if (OnFunctionInstructionPointerChange != null)
        {
            OnFunctionInstructionPointerChange(nextCommandsQueue, currentFrameStack);
        }
    }

    private void FireOnFunctionExited()
    {
        if (OnFunctionExited != null)
        {
            OnFunctionExited(nextCommandsQueue, currentFrameStack);
        }
    }

    private void FireOnClearAllCommands()
    {
        if (OnClearAllCommands != null)
        {
            OnClearAllCommands();
        }
    }

    private void FireOnWhaleCodeExecutionException(WhaleCodeExecutionException e)
    {
        if (OnWhaleCodeExecutionException != null)
        {
            OnWhaleCodeExecutionException(e);
        }
    }


    public void ForceFireOnFunctionEntered()
    {
        FireOnFunctionEntered();
    }

    /// <summary>
    /// Seconds left of the current WaitStep. It is set from whaleBody.StepTime and counted down by
    /// Update.
    /// </summary>
    float stepTimeWait = 0;


    /// <summary>
    /// While a wait runs, each frame subtracts deltaTime and polls the stop checks. A check that
    /// fires zeroes the wait, so stepping resumes in the same frame. With StepTime 0.5 at 60 frames
    /// per second, about 30 frames pass between batches.
    /// </summary>
    void Update()
    {
        if (stepTimeWait > 0)
        {
            stepTimeWait -= Time.deltaTime;
            if (DoStopCheckAndJumpDownFrames())
            {
                stepTimeWait = 0;
            }
        }
        if (stepTimeWait <= 0)
        {
            PerformMachineCodeStep();
        }
    }
    /// <summary>
    /// Ends the batch when no instruction is left, when an instruction reports that it finished the
    /// batch, or when the per-frame limit is reached.
    /// </summary>
    void PerformMachineCodeStep()
    {
        MachineInstruction mi = null;
        int instructionsDone = 0;
        while (instructionsDone < (oneInstructionPerFrame ? 1 : maxInstructionsPerFrame))
        {
            mi = GetNextMachineInstruction();
            if (mi == null)
            {
                break; // No more machine code
            }
            // Pauses the editor and drops to one instruction per frame, so execution can be
            // watched step by step from here on.
            if (debugBreakOnInstructionPointer)
            {
                Debug.Break();
                oneInstructionPerFrame = true;
            }
            bool instructionFinished = false;
            try
            {
                instructionFinished = PerformMachineInstruction(mi);
            }
            catch (WhaleCodeExecutionException e)
            {
                instructionFinished = false; // Must be false as we must exit this loop to continue
                FireOnWhaleCodeExecutionException(e); // This should explode everything.
            }

            if (instructionFinished)
            {
                break;
            }
            else
            {
                // After an instruction that did not end the batch, the running function's
                // stop-when checks are tested. Labels, no-ops and the check push and pop
                // instructions are skipped. A true result means the function scanned forward and
                // its pointer moved.
                if (mi.Code != MachineInstruction.InstructionCode.Label &&
                   mi.Code != MachineInstruction.InstructionCode.NoOp &&
                   mi.Code != MachineInstruction.InstructionCode.PopStopWhenCheck &&
                   mi.Code != MachineInstruction.InstructionCode.PushStopWhenCheck &&
                   currentFrameStack[0].Function.DoStopCheckAndScanForward(EvaluateBooleanCondition, currentFrameStack[0].PopScope))
                {
                    this.FireOnFunctionInstructionPointerChange();
                }
            }

            instructionsDone++;
        }
    }

    /// <summary>
    /// Passed as a delegate to CompiledFunction for jumps and stop checks. It resolves the
    /// condition with this interpreter acting as the variable library.
    /// </summary>
    public ConditionResult EvaluateBooleanCondition(BooleanCondition b)
    {
        return b.EvaluateBooleanCondition(this);
    }

    /// <summary>
    /// Walks the frames from the top. The first frame whose stop check fires wins, and every frame
    /// above it is removed. For example, with the stack [inner, outer], if outer fires at i = 1
    /// then inner is dropped and the exit event fires. It returns true even when the top frame
    /// fires.
    /// </summary>
    bool DoStopCheckAndJumpDownFrames()
    {
        for (int i = 0; i < currentFrameStack.Count; i++)
        {
            Frame frame = currentFrameStack[i];

            if (frame.Function.DoStopCheckAndScanForward(EvaluateBooleanCondition, frame.PopScope))
            {
                // Light up the changed clip
                this.FireOnFunctionInstructionPointerChange();

                if (i != 0)
                {
                    this.FireOnFunctionExited();
                }

                currentFrameStack.RemoveRange(0, i);
                return true;
            }
        }
        return false;
    }

    void ExitFrame()
    {

    }

    /// <summary>
    /// Returns true when the batch for this frame should end: after a WaitStep, an ExitFunction, a
    /// body command or a console command. Every other case falls through to false, including
    /// non-body actions and calls to stored functions, so execution goes on in the same frame.
    /// </summary>
    bool PerformMachineInstruction(MachineInstruction mi)
    {
        if (mi.Code == MachineInstruction.InstructionCode.WaitStep)
        {
            stepTimeWait = whaleBody.StepTime;
            return true;
        }
        else if (mi.Code == MachineInstruction.InstructionCode.WhaleNonBodyCMD)
        {
            switch (mi.WhaleNonBodyAction)
            {
                case WhaleNonBodyAction.Exhale:
                    whaleLungs.DoFountainIfAboveWater();
                    whaleBody.StartBubbles(6f);
                    break;
                case WhaleNonBodyAction.Inhale:
                    whaleLungs.InHaleIfAboveWater();
                    break;
                case WhaleNonBodyAction.Sing:
                    Debug.Log(mi.Text);
                    songController.Sing(mi.Text);
                    break;
                case WhaleNonBodyAction.Reset:
                    whaleBody.DoResetCommand();
                    break;
                case WhaleNonBodyAction.FaceNorthDebug:
                    whaleBody.DoFaceNorthCommand();
                    break;
                case WhaleNonBodyAction.Halt:
                    whaleBody.DoHaltCommand();
                    break;
            }
        }
        else if (mi.Code == MachineInstruction.InstructionCode.ExitFunction)
        {
            // Drops the running frame. Listeners then receive the clear event and the entered
            // event in that order.
            this.currentFrameStack.RemoveAt(0);

            FireOnClearAllCommands();
            FireOnFunctionEntered();
            return true;
        }
        else if (mi.Code == MachineInstruction.InstructionCode.FunctionCall)
        {
            string parameterTokenString;
            FunctionData fd = BehaviourMemory.LoadFunction(mi.Text, out parameterTokenString); // Careful: This is why functions cannot share the same name as special keywords
            parameterTokenString = parameterTokenString.Trim();
            if (fd != null)
            {

                // The parameter text is checked before any frame is built, so a parameter that
                // cannot be resolved throws and nothing is pushed.
                if (parameterTokenString != string.Empty)
                {
                    Variable v = GetVariableSilentWithString(parameterTokenString);
                    if (v == null)
                    {
                        throw new VariableNotFoundException("Parameter \"" + parameterTokenString + "\" is unevaluatable", parameterTokenString);
                    }
                }

                var compiledFuncion = new CompiledFunction(fd, parameterTokenString, false);

                StepIntoFunction(compiledFuncion);

                FireOnFunctionEntered();
            }
            else
            {
                // Names with no stored function are tried as internal console commands. NotHandled
                // becomes a FunctionNotFoundException.
                ConsoleCallbackCommand cmd = ConsoleController.RunInternalNonFunctionFunction(mi.Text);
                if (cmd == ConsoleCallbackCommand.NotHandled)
                {
                    throw new FunctionNotFoundException("Could not find function " + mi.Text, mi.Text);
                }
                else
                {
                    return true; // We did a console command, don't continue
                }
            }
        }
        else if (mi.Code == MachineInstruction.InstructionCode.WhaleCMD)
        {
            // Asks for the Position context so that an unevaluated keyword can resolve to a
            // position. A result in any other context throws below.
            Variable positionVariable = GetVariableSilentWithString(mi.Text.Trim(), Variable.Context.Position);
            if (positionVariable == null)
            {
                throw new VariableNotFoundException("Variable \"" + mi.Text.Trim() + "\" Does not exist", mi.Text.Trim());
            }
            if (positionVariable.IsCorrectContext(Variable.Context.Position))
            {
                whaleBody.DoCommand(new WhaleCommand() { bodyPart = mi.WhaleCommandBodyPart, position = positionVariable.PositionValue });
            }
            else
            {
                throw new InvalidContextException("Invalid Context for variable \"" + mi.Text.Trim() + "\"", mi.Text.Trim(), Variable.Context.Position);
            }
            return true;
        }
        else if (mi.Code == MachineInstruction.InstructionCode.PushScope)
        {
            this.currentFrameStack[0].PushScope();
        }
        else if (mi.Code == MachineInstruction.InstructionCode.SetVariable)
        {
            // Splits "X to Y" into at most two parts. The name is upper-cased, so "a to 5" sets A
            // to the value parsed from "5".
            string[] tokens = mi.Text.Split(new string[] { " to " }, 2, StringSplitOptions.None);
            tokens[0] = tokens[0].Trim().ToUpper();

            Variable v;
            var rightHandString = tokens[1].Trim();
            // Only one binary minus or plus is handled: "A - B" splits on every '-', so a third
            // operand is ignored, and the result is turned back into a variable by parsing its
            // number text. A leading minus belongs to the number, as in "-5".
            if (rightHandString.IndexOf('-') > 0)
            {
                var args = rightHandString.Split('-');
                var arg0 = GetVariableSilentWithString(args[0].Trim());
                var arg1 = GetVariableSilentWithString(args[1].Trim());
                // The result is parsed back from its number text. For example, with B equal to 7,
                // "B - 2" evaluates 7 - 2 and looks up "5".
                v = GetVariableSilentWithString("" + (arg0.Value - arg1.Value));
            }
            else if (tokens[1].Contains("+"))
            {
                // The same single split applies to plus: "3 + 4" looks up "7".
                var args = rightHandString.Split('+');
                var arg0 = GetVariableSilentWithString(args[0].Trim());
                var arg1 = GetVariableSilentWithString(args[1].Trim());
                v = GetVariableSilentWithString("" + (arg0.Value + arg1.Value));
            }
            else
            {
                v = GetVariableSilentWithString(tokens[1]);
            }

            // The frame stores a new Variable built from the one that was looked up.
            SetVariable(tokens[0], v);
        }
        else if (mi.Code == MachineInstruction.InstructionCode.PopScope)
        {
            this.currentFrameStack[0].PopScope();
        }
        else if (mi.Code == MachineInstruction.InstructionCode.PushStopWhenCheck)
        {
            // Stop-when checks live on the function itself and are pushed and popped in pairs
            // around a block.
            this.currentFrameStack[0].Function.PushStopCheck(mi);
        }
        else if (mi.Code == MachineInstruction.InstructionCode.PopStopWhenCheck)
        {
            this.currentFrameStack[0].Function.PopStopCheck();
        }
        else if (mi.Code == MachineInstruction.InstructionCode.Jump)
        {
            this.currentFrameStack[0].Function.JumpToLabel(mi);
        }
        else if (mi.Code == MachineInstruction.InstructionCode.JumpIfFalse)
        {
            this.currentFrameStack[0].Function.JumpIfFalse(mi, EvaluateBooleanCondition);
        }
        else if (mi.Code == MachineInstruction.InstructionCode.JumpIfTrue)
        {
            this.currentFrameStack[0].Function.JumpIfTrue(mi, EvaluateBooleanCondition);
        }
        return false;
    }



    void SetVariable(string name, Variable variable)
    {
        currentFrameStack[0].SetVariable(name, new Variable(variable));
    }

    /// <summary>
    /// An unevaluated result is handed to Keywords for resolution in the given context. Any other
    /// result is returned unchanged.
    /// </summary>
    public Variable GetVariableSilentWithString(string s, Variable.Context context)
    {
        return GetVariableSilent(new TokenisedString(s), context);
    }

    public Variable GetVariableSilent(TokenisedString tokeniser, Variable.Context context)
    {
        Variable v = GetVariableSilent(tokeniser);
        if (v == null)
        {
            return null;
        }
        if (v.Type == Variable.ValueType.Unevaluated)
        {
            return EvaluateVariable(v, context);
        }
        return v;
    }

    /// <summary>
    /// Passes false for allowedToReturnNull, so a miss logs an error but still returns null.
    /// </summary>
    public Variable GetVariable(TokenisedString tokeniser)
    {
        return GetVariableSilent(tokeniser, false);
    }

    public Variable GetVariableSilentWithString(string s)
    {
        return GetVariableSilent(new TokenisedString(s));
    }

    public Variable GetVariableSilent(TokenisedString tokeniser)
    {
        return GetVariableSilent(tokeniser, true);
    }

    public Variable EvaluateVariable(Variable unevaluatedVariable, Variable.Context context)
    {
        return Keywords.GetUnevaluatedVariableUsingContext(unevaluatedVariable, context);
    }

    /// <summary>
    /// Tries keywords and numbers first, then the whale body and the target providers, then the
    /// frame stack. The first hit wins and gets a formatting hint that records its source. Because
    /// of this order, a keyword hides a stack variable with the same name.
    /// </summary>
    public Variable GetVariableSilent(TokenisedString tokeniser, bool allowedToReturnNull)
    {
        if (!tokeniser.IsEmpty())
        {

            var kv = Keywords.GetKeywordOrNumberVariable(tokeniser);

            if (kv != null)
            {
                return kv.SetFormattingHint(Variable.FormattingHint.Simple);
            }

            // Tokeniser has been messed about with - reset it, there may be a need to change this in the future, particularly to support sub fields
            TokenisedString.TokeniserState tokeniserState = tokeniser.GetState();

            // Each provider receives the stack lookup for nested names, plus a requester context.
            // The tokeniser state is restored before each attempt because a failed attempt may
            // have advanced it.
            var functions = new Func<TokenisedString, Func<TokenisedString, Variable>, VariableRequesterContext, Variable>[]{
                WhaleBody.GetVariable,
                TargetController.GetVariable,
            };
            foreach (var func in functions)
            {
                tokeniser.SetState(tokeniserState);
                var v = func(tokeniser, GetVariableFromStack, VariableRequester);
                if (v != null)
                {
                    return v.SetFormattingHint(Variable.FormattingHint.InGameVariable);
                }
            }

            tokeniser.SetState(tokeniserState);

            {
                Variable v = GetVariableFromStack(tokeniser);
                if (v != null)
                {
                    return v.SetFormattingHint(Variable.FormattingHint.FromStack);
                }
            }
        }
        if (!allowedToReturnNull)
        {
            Debug.LogError("variableName is null - this is not allowed");
        }
        return null;
    }

    /// <summary>
    /// Searches the running frame first, so an inner frame's variable hides a caller's variable
    /// with the same name.
    /// </summary>
    Variable GetVariableFromStack(TokenisedString tokeniser)
    {
        for (int i = 0; i < currentFrameStack.Count; i++)
        {
            Variable v = currentFrameStack[i].GetVariable(tokeniser);
            if (v != null)
            {
                return v;
            }
        }
        return null;
    }



    /// <summary>
    /// Joins the parameter inputs with spaces. If the function needs a parameter but got none, it
    /// logs an error and pushes no frame, so the function is skipped. Only the first name in the
    /// signature is bound, to the whole joined text evaluated as a variable.
    /// </summary>
    void StepIntoFunction(CompiledFunction function)
    {
        string combinedParams = string.Join(" ", function.parameterInputs).Trim();

        if (function.ParameterCount > 0 && (combinedParams == string.Empty))
        {
            Log.AddEntry(LogEntryType.error, function.functionName + " needs a parameter, but I didn't get one!");
            return;
        }

        Frame f = new Frame(function);

        currentFrameStack.Insert(0, f);

        if (function.ParameterCount > 0)
        {
            currentFrameStack[0].SetVariable(function.parameterSigniture[0], GetVariableSilentWithString(combinedParams).SetFormattingHint(Variable.FormattingHint.FromStack));
        }
    }

    /// <summary>
    /// The stack comes first. Queued functions are stepped in one at a time, and any that yield no
    /// instruction are discarded before the next one is tried.
    /// </summary>
    MachineInstruction GetNextMachineInstruction()
    {
        MachineInstruction m = GetNextMachineInstructionFromStack();
        if (m != null)
        {
            return m; // Do nothing for a moment, we instruction left in the stack
        }
        while (nextCommandsQueue.Count > 0)
        {
            StepIntoFunction(nextCommandsQueue[0]);
            nextCommandsQueue.RemoveAt(0);
            MachineInstruction m2 = GetNextMachineInstructionFromStack();
            if (m2 != null)
            {
                return m2; // Do nothing for a moment, we instruction left in the stack
            }
        }
        return null;
    }


    /// <summary>
    /// Fetching advances the running function's pointer. A null result means the function is
    /// finished: its frame is popped, the exit event fires, and the caller continues.
    /// </summary>
    MachineInstruction GetNextMachineInstructionFromStack()
    {
        while (currentFrameStack.Count > 0)
        {
            MachineInstruction machineInstruction = currentFrameStack[0].Function.FetchMachineInstructionAndIncrement();

            if (machineInstruction != null)
            {
                FireOnFunctionInstructionPointerChange();
                return machineInstruction;
            }
            else
            {
                currentFrameStack.RemoveAt(0);
                this.FireOnFunctionExited();
            }
        }
        return null;
    }


    /// <summary>
    /// Asks each frame from the top, then each queued function in order, to seek forward to a new
    /// line. It returns the first answer, or null when every source is exhausted.
    /// </summary>
    MachineInstruction GetPredictedNextLine()
    {
        MachineInstruction m = null;
        int index = -1;
        int frame = 0;
        while (m == null)
        {
            if (frame < currentFrameStack.Count)
            {
                m = currentFrameStack[frame].Function.SeekForwardUntilNewLine(EvaluateBooleanCondition);
                frame++;
            }
            else
            {
                index++;
                if (index < nextCommandsQueue.Count)
                {
                    m = nextCommandsQueue[index].SeekForwardUntilNewLine(EvaluateBooleanCondition);
                }
                else
                {
                    break;
                }
            }
        }
        return m;
    }

    /// <summary>
    /// Queues the function and runs a batch at once, instead of waiting for the next Update.
    /// </summary>
    public void QueueFunctionAndPutOntoStack(CompiledFunction compiledFunction)
    {
        this.nextCommandsQueue.Add(compiledFunction);
        FireOnFunctionQueued();
        PerformMachineCodeStep();
    }

    /// <summary>
    /// Only queues the function; Update starts it later.
    /// </summary>
    public void QueueFunction(CompiledFunction compiledFunction)
    {
        this.nextCommandsQueue.Add(compiledFunction);
        FireOnFunctionQueued();
    }

    /// <summary>
    /// Drops both the queued functions and the running frames, then fires the clear event.
    /// </summary>
    public void ClearAllCommands()
    {
        this.nextCommandsQueue.Clear();
        this.currentFrameStack.Clear();
        FireOnClearAllCommands();
    }
}
