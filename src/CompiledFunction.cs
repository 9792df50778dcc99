using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[System.Serializable]
public class CompiledFunction
{
    /// <summary>
    /// Kept with parameters so that GetDeepCopy can build a fresh instance from the same source and
    /// arguments.
    /// </summary>
    private FunctionData functionData;
    private string parameters;
    public string functionName;

    /// <summary>
    /// Signature names with empty entries removed; ParameterCount reports its length.
    /// </summary>
    public string[] parameterSigniture;
    /// <summary>
    /// The argument string split on spaces with empty pieces dropped, so "  3  x " gives ["3",
    /// "x"]; nothing here checks its count against parameterSigniture.
    /// </summary>
    public string[] parameterInputs;
    public string rawFunction;

    [Header("Debug Stuff")]
    [SerializeField][MultiLineProperty(8), ReadOnly] string formattedFunction;
    [SerializeField] CodeBlock blockFormat;
    [SerializeField] List<MachineInstruction> machineCode;
    /// <summary>
    /// Index of the next instruction to fetch; any value at or past machineCode.Count means the
    /// function has run out, and JumpToEnd sets exactly that.
    /// </summary>
    [SerializeField] [ReadOnly] int instructionPointer = 0;

    /// <summary>
    /// Maps a label signature (location, type, id) to the index of its Label instruction; if two
    /// labels share a signature, the later index wins.
    /// </summary>
    Dictionary<string, int> labelLocations = new Dictionary<string, int>();

    /// <summary>
    /// Condition per jump or stop instruction, filled lazily by GetBooleanCheck; MachineInstruction
    /// does not override Equals or GetHashCode, so keys match by instance, not by content.
    /// </summary>
    Dictionary<MachineInstruction, BooleanCondition> booleanCheck = new Dictionary<MachineInstruction, BooleanCondition>();
    /// <summary>
    /// Active stop-when instructions in push order; pops take the newest, while
    /// DoStopCheckAndScanForward tests them oldest first.
    /// </summary>
    List<MachineInstruction> stopChecks = new List<MachineInstruction>();

    /// <summary>
    /// Reverse of machineCode (instance to index), used to find the matching instruction in a
    /// recompiled copy.
    /// </summary>
    Dictionary<MachineInstruction, int> machineCodeToPointerLocation = new Dictionary<MachineInstruction, int>();

    public CompiledFunction(FunctionData functionData, string parameters, bool calledDirectlyFromConsole = false)
    {
        this.functionData = functionData;
        this.parameters = parameters;

        functionName = functionData.Name;
        var parameterList = new List<string>();

        if (functionData.ParametersSigniture != null)
            parameterList.AddRange(functionData.ParametersSigniture);

        // Drops blank names, so a signature of [""] counts as zero parameters.
        parameterList.RemoveAll((p) => { return p == string.Empty; });
        parameterSigniture = parameterList.ToArray();

        // parameters must not be null, since Trim is called on it directly.
        parameterInputs = parameters.Trim().Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

        // The static counter is read and then advanced, so each construction, copies included,
        // gets the next number starting at 1.
        UniqueID = NextUniqueID;
        NextUniqueID++;

        rawFunction = functionData.BracedFunctionCode;

        machineCode = WhaleCodeCompiler.GetCompilation(rawFunction, out formattedFunction, out blockFormat);

        // Splitting on '\n' keeps empty lines, and a trailing newline gives an empty last entry.
        FormattedFunctionLines = new List<string>(formattedFunction.Split('\n'));

        for (int i = 0; i < machineCode.Count; i++)
        {
            machineCodeToPointerLocation[machineCode[i]] = i;
        }
        IsConsoleCommand = calledDirectlyFromConsole;
        // Runs after compilation because it scans machineCode; jumps look their targets up in the
        // result.
        BuildLabelLocationDictionary();
    }

    public int ParameterCount
    {
        get
        {
            if (parameterSigniture != null)
                return parameterSigniture.Length;
            return 0;
        }
    }

    public List<string> FormattedFunctionLines { get; private set; }
    public int InstructionPointer { get { return instructionPointer; } }
    public int UniqueID { get; private set; }
    public bool IsConsoleCommand { get; private set; }

    public MachineInstruction LastFetchedMachineInstruction
    {
        get;
        private set;
    }
    public int LastFetchedMachineInstructionPointerLocation
    {
        get;
        private set;
    }
    /// <summary>
    /// Returns 0 when nothing has been fetched yet or the last fetch ran past the end and stored
    /// null.
    /// </summary>
    public int LastFetchedMachineInstructionLineNumber
    {
        get
        {
            if (LastFetchedMachineInstruction != null)
                return LastFetchedMachineInstruction.LineNumber;
            return 0;
        }
    }

    /// <summary>
    /// Recompiles the same source instead of cloning, so the copy's instructions are new objects;
    /// state keyed by instruction is carried over by index through machineCodeToPointerLocation.
    /// This relies on recompilation yielding the same instructions in the same order.
    /// </summary>
    [System.Obsolete]
    public CompiledFunction GetDeepCopy()
    {
        var copy = new CompiledFunction(this.functionData, this.parameters, this.IsConsoleCommand);
        copy.instructionPointer = this.instructionPointer;
        copy.LastFetchedMachineInstructionPointerLocation = LastFetchedMachineInstructionPointerLocation;
        copy.LastFetchedMachineInstruction = copy.LastFetchedMachineInstructionPointerLocation >= copy.machineCode.Count
           ? null : copy.machineCode[LastFetchedMachineInstructionPointerLocation];

        foreach (var pair in labelLocations)
        {
            copy.labelLocations[pair.Key] = pair.Value;
        }

        foreach (var pair in booleanCheck)
        {
            // Conditions are copied with BooleanCondition.DeepCopy and keyed by the copy's
            // instruction at the same index.
            copy.booleanCheck[copy.machineCode[machineCodeToPointerLocation[pair.Key]]] = BooleanCondition.DeepCopy(pair.Value);
        }

        foreach (var mi in stopChecks)
        {
            copy.stopChecks.Add(copy.machineCode[machineCodeToPointerLocation[mi]]);
        }

        return copy;
    }

    public bool IsValidLine()
    {
        return IsOneLineFunction() || IsOneLineBodyCommand() || IsOneLineNonBodyCommand();
    }

    /// <summary>
    /// True for exactly three instructions whose middle one calls a function BehaviourMemory can
    /// load; the first and last are not inspected.
    /// </summary>
    public bool IsOneLineFunction()
    {
        return machineCode.Count == 3
                && machineCode[1].Code == MachineInstruction.InstructionCode.FunctionCall
                && BehaviourMemory.LoadFunction(machineCode[1].Text) != null;
    }

    /// <summary>
    /// Needs at least four instructions with WaitStep second to last and WhaleCMD at every index
    /// from 1 to Count-3; for Count 5, indices 1 and 2 must be WhaleCMD and 3 WaitStep, while 0 and
    /// 4 are not checked.
    /// </summary>
    public bool IsOneLineBodyCommand()
    {
        var cCode = machineCode.Count;
        bool hasEnd = cCode >= 4 && machineCode[cCode - 2].Code == MachineInstruction.InstructionCode.WaitStep;
        if (!hasEnd)
            return false;
        for (int i = 1; i <= cCode - 3; i++)
        {
            if (machineCode[i].Code != MachineInstruction.InstructionCode.WhaleCMD)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Only index 1 is inspected; it must be a WhaleNonBodyCMD in a list of at least three.
    /// </summary>
    public bool IsOneLineNonBodyCommand()
    {
        var cCode = machineCode.Count;
        return cCode >= 3 && machineCode[1].Code == MachineInstruction.InstructionCode.WhaleNonBodyCMD;
    }

    /// <summary>
    /// Returns the source line number of the instruction at that index; an index outside the list
    /// throws.
    /// </summary>
    public int LineCountOf(int instructionCount)
    {
        return machineCode[instructionCount].LineNumber;
    }

    static int NextUniqueID = 1;

    /// <summary>
    /// True for a null reference or for a function that compiled to zero instructions.
    /// </summary>
    public static bool IsNullOrEmpty(CompiledFunction cFunc)
    {
        return cFunc == null || cFunc.machineCode.Count == 0;
    }
    void BuildLabelLocationDictionary()
    {
        for (int i = 0; i < machineCode.Count; i++)
        {
            if (machineCode[i].Code == MachineInstruction.InstructionCode.Label)
            {
                labelLocations[machineCode[i].GetLabelSigniture()] = i;
            }
        }
    }

    public IEnumerator<Variable> StartFunction(Dictionary<string, Variable> variableDict)
    {
        yield return null;
    }

    /// <summary>
    /// Records the index and instruction before advancing; past the end it returns null but still
    /// increments the pointer.
    /// </summary>
    public MachineInstruction FetchMachineInstructionAndIncrement()
    {
        LastFetchedMachineInstructionPointerLocation = instructionPointer;
        LastFetchedMachineInstruction = instructionPointer >= machineCode.Count ? null : machineCode[instructionPointer];

        instructionPointer++;
        return LastFetchedMachineInstruction;
    }

    /// <summary>
    /// Tests active stop checks oldest first, and only the first whose condition is true acts: the
    /// pointer is walked to that check's label one instruction at a time, unwinding every scope and
    /// stop check the walk leaves. Returns true when a check fired, false when none did.
    /// </summary>
    public bool DoStopCheckAndScanForward(System.Func<BooleanCondition, ConditionResult> evaluateBooleanConditionFunction,
                                        System.Action popScopeAction)
    {
        foreach (var mi in stopChecks)
        {
            if (evaluateBooleanConditionFunction(GetBooleanCheck(mi)).BoolValue())
            {
                // The target is the Label whose LabelLocation, LabelType and LabelID equal the
                // stop instruction's own; a missing label throws KeyNotFoundException.
                var destination = labelLocations[mi.GetLabelSigniture()];

                if (instructionPointer > destination)
                {
                    Debug.LogError("Scanning forward failed, trying to scan back to a previous line(!)");
                }

                // Net depth crossed during the walk; matched push and pop pairs cancel, and only a
                // negative balance (leaving an enclosing scope) triggers pops. Push, Pop, Pop
                // gives +1, 0, -1 and so one popScopeAction.
                int scopeDifference = 0, stopCheckScopeDifference = 0;

                while (instructionPointer < destination)
                {
                    if (machineCode[instructionPointer].Code == MachineInstruction.InstructionCode.PushScope)
                    {
                        scopeDifference++;
                    }
                    if (machineCode[instructionPointer].Code == MachineInstruction.InstructionCode.PopScope)
                    {
                        scopeDifference--;
                    }
                    for (; scopeDifference < 0; scopeDifference++)
                    {
                        popScopeAction.Invoke();
                    }

                    if (machineCode[instructionPointer].Code == MachineInstruction.InstructionCode.PushStopWhenCheck)
                    {
                        stopCheckScopeDifference++;
                    }
                    if (machineCode[instructionPointer].Code == MachineInstruction.InstructionCode.PopStopWhenCheck)
                    {
                        stopCheckScopeDifference--;
                    }
                    for (; stopCheckScopeDifference < 0; stopCheckScopeDifference++)
                    {
                        // This shrinks stopChecks during the enclosing foreach; the method returns
                        // right after the walk, so that enumerator is never advanced again.
                        PopStopCheck();
                    }
                    // The loop stops with the pointer on the label index itself, so the label is
                    // the next instruction fetched.
                    instructionPointer++;
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The cached value is the instruction's own Condition reference, not a copy; only GetDeepCopy
    /// stores a different object.
    /// </summary>
    BooleanCondition GetBooleanCheck(MachineInstruction mi)
    {
        if (!booleanCheck.ContainsKey(mi))
        {
            booleanCheck[mi] = mi.Condition;
        }
        return booleanCheck[mi];
    }

    public void PushStopCheck(MachineInstruction mi)
    {
        stopChecks.Add(mi);
    }

    public void ClearAllStopChecks()
    {
        stopChecks.Clear();
    }

    /// <summary>
    /// Removes the newest check; on an empty list RemoveAt(-1) throws.
    /// </summary>
    public void PopStopCheck()
    {
        stopChecks.RemoveAt(stopChecks.Count - 1);
    }

    /// <summary>
    /// Removes the first check with this LabelID and everything pushed after it; with ids [2, 5, 9]
    /// and id 5, only [2] remains.
    /// </summary>
    public void PopStopCheckUntil(int id)
    {
        int i = stopChecks.FindIndex((sc) => { return sc.LabelID == id; });
        stopChecks.RemoveRange(i, stopChecks.Count - i);
    }

    /// <summary>
    /// After this, the next fetch returns null.
    /// </summary>
    public void JumpToEnd()
    {
        instructionPointer = machineCode.Count;
    }

    /// <summary>
    /// Sets the pointer to the Label's index, so the next fetch returns the Label; an unknown
    /// signature throws KeyNotFoundException.
    /// </summary>
    internal void JumpToLabel(MachineInstruction mi)
    {
        instructionPointer = labelLocations[mi.GetLabelSigniture()];
    }

    internal void JumpIfFalse(MachineInstruction mi, System.Func<BooleanCondition, ConditionResult> evaluateBooleanCondition)
    {
        if (!evaluateBooleanCondition(GetBooleanCheck(mi)).BoolValue())
        {
            JumpToLabel(mi);
        }
    }

    internal void JumpIfTrue(MachineInstruction mi, System.Func<BooleanCondition, ConditionResult> evaluateBooleanCondition)
    {
        if (evaluateBooleanCondition(GetBooleanCheck(mi)).BoolValue())
        {
            JumpToLabel(mi);
        }
    }

    internal MachineInstruction SeekForwardUntilNewLine(System.Func<BooleanCondition, ConditionResult> evaluateBooleanCondition)
    {
        int pointer = InstructionPointer;
        int lineNumber = -1;
        // Holds every instruction visited; seeing one again means a loop that stays on one line,
        // so the scan stops and returns it.
        HashSet<MachineInstruction> frontier = new HashSet<MachineInstruction>();
        MachineInstruction mi = pointer >= machineCode.Count ? null : machineCode[pointer];
        while (mi != null && !frontier.Contains(mi))
        {
            frontier.Add(mi);
            // Instructions with line -1 carry no source line and neither set nor end the current
            // line.
            if (mi.LineNumber != -1)
            {
                if (lineNumber == -1)
                {
                    lineNumber = mi.LineNumber;
                }
                else if (mi.LineNumber != lineNumber)
                {
                    break;
                }
            }

            bool jumped = false;
            if (mi.Code.IsJumpCode())
            {
                // The condition is evaluated for every jump code, including Jump, before the
                // switch checks the code.
                var bc = evaluateBooleanCondition(GetBooleanCheck(mi));
                int destination = labelLocations[mi.GetLabelSigniture()];
                switch (mi.Code)
                {
                    case MachineInstruction.InstructionCode.Jump:
                        jumped = true;
                        pointer = destination;
                        break;
                    case MachineInstruction.InstructionCode.JumpIfFalse:
                        if (bc == ConditionResult.False)
                        {
                            jumped = true;
                            pointer = destination;
                        }
                        break;
                    case MachineInstruction.InstructionCode.JumpIfTrue:
                        if (bc == ConditionResult.True)
                        {
                            jumped = true;
                            pointer = destination;
                        }
                        break;
                }
            }

            // A taken jump already set pointer to the Label's index; otherwise step to the next
            // instruction.
            if (!jumped)
                pointer++;
            mi = pointer >= machineCode.Count ? null : machineCode[pointer];
        }
        
        return mi;
    }
}
