/// <summary>
/// One compiled instruction: an InstructionCode plus payload fields, each used only by some codes
/// (Text, Condition, body part, non-body action, label fields). A jump finds its Label through
/// GetLabelSigniture, so both must agree on LabelLocation, LabelType and LabelID. Static builders
/// and properties return a new instance on each call, which CompiledFunction needs because it keys
/// dictionaries by instance. Factory stamps one construct's control-flow type, id and line number
/// onto its instructions, and the Set methods return this for chaining.
/// </summary>
[System.Serializable]
public class MachineInstruction
{
    public int Index;
    public InstructionCode Code;
    public string Text;
    public BooleanCondition Condition;
    public BodyPart WhaleCommandBodyPart;
    public WhaleNonBodyAction WhaleNonBodyAction;
    public LabelLocationEnum LabelLocation;
    public ControlFlowType LabelType;
    /// <summary>
    /// -1 marks no label id and no source line; SeekForwardUntilNewLine ignores instructions whose
    /// line is -1.
    /// </summary>
    public int LabelID = -1;
    public int LineNumber = -1;

    /// <summary>
    /// Unity serializes enum fields by their integer value, so these explicit numbers must stay
    /// fixed for saved data to load with the same codes.
    /// </summary>
    public enum InstructionCode
    {
        NoOp = 0,
        FunctionCall = 1,
        WhaleNonBodyCMD = 2,
        WhaleCMD = 3,
        WaitStep = 4,
        Label = 5,
        Jump = 6,
        JumpIfTrue = 7,
        JumpIfFalse = 8,
        PushStopWhenCheck = 9,
        PopStopWhenCheck = 10,
        SetVariable = 11,
        PushScope = 12,
        PopScope = 13,
        ExecuteVerbatim = 14,
        DebugSpace = 15,
        ExitFunction = 16,
        Undefined = 17
    }

    /// <summary>
    /// Builds the labels, jumps and stop instructions of one control-flow construct so that they
    /// share its type, id and line number and so resolve to each other's labels.
    /// </summary>
    public class Factory
    {
        ControlFlowType controlFlowType;
        private int id;
        private int lineNumber;

        public Factory(ControlFlowType lt, int _id, int _lineNumber)
        {
            controlFlowType = lt;
            id = _id;
            lineNumber = _lineNumber;
        }

        public MachineInstruction Label(LabelLocationEnum labelLocation)
        {
            return MachineInstruction.Label(labelLocation, controlFlowType, id).SetLineNumber(lineNumber);
        }

        public MachineInstruction Jump(LabelLocationEnum labelLocation)
        {
            return MachineInstruction.Jump(labelLocation, controlFlowType, id).SetLineNumber(lineNumber);
        }
        /// <summary>
        /// Targets a label of the same control-flow type but another construct's id.
        /// </summary>
        public MachineInstruction Jump(LabelLocationEnum labelLocation, int overrideId)
        {
            return MachineInstruction.Jump(labelLocation, controlFlowType, overrideId).SetLineNumber(lineNumber);
        }

        public MachineInstruction JumpIfFalse(BooleanCondition condition, LabelLocationEnum labelLocation)
        {
            return MachineInstruction.JumpIfFalse(condition, labelLocation, controlFlowType, id).SetLineNumber(lineNumber);
        }

        public MachineInstruction PushStopWhen(BooleanCondition condition)
        {
            // Always uses OnStop, so DoStopCheckAndScanForward sends a fired check to this
            // construct's OnStop label.
            return MachineInstruction.PushStopWhen(condition, LabelLocationEnum.OnStop, controlFlowType, id).SetLineNumber(lineNumber);
        }

        public MachineInstruction PopStopWhen()
        {
            // Carries only the id and line; its location and type stay at their defaults.
            return MachineInstruction.PopStopWhen(id).SetLineNumber(lineNumber);
        }

        public MachineInstruction SetVariable(string text)
        {
            var mi = new MachineInstruction();
            mi.Code = MachineInstruction.InstructionCode.SetVariable;
            mi.Text = text;
            return mi.SetLineNumber(lineNumber);
        }
    }

    /// <summary>
    /// Text holds the position variable; no line number is set here, so it stays -1 unless set
    /// later.
    /// </summary>
    public static MachineInstruction WhaleCMD(BodyPart whaleCMDPart, string positionVariable)
    {
        var mi = new MachineInstruction();
        mi.Code = InstructionCode.WhaleCMD;
        mi.WhaleCommandBodyPart = whaleCMDPart;
        mi.Text = positionVariable;
        return mi;
    }

    public static MachineInstruction Label(LabelLocationEnum labelLocation, ControlFlowType labelType, int id)
    {
        var mi = new MachineInstruction();
        mi.Code = InstructionCode.Label;
        mi.LabelType = labelType;
        mi.LabelLocation = labelLocation;
        mi.LabelID = id;
        return mi;
    }

    public static MachineInstruction PushStopWhen(BooleanCondition condition, LabelLocationEnum labelLocation, ControlFlowType labelType, int id)
    {
        var mi = new MachineInstruction();
        mi.Code = InstructionCode.PushStopWhenCheck;
        mi.Condition = condition;
        mi.LabelType = labelType;
        mi.LabelLocation = labelLocation;
        mi.LabelID = id;
        return mi;
    }

    public static MachineInstruction PopStopWhen(int id)
    {
        var mi = new MachineInstruction();
        mi.Code = InstructionCode.PopStopWhenCheck;
        mi.LabelID = id;
        return mi;
    }

    public static MachineInstruction Jump(LabelLocationEnum labelLocation, ControlFlowType labelType, int id)
    {
        var mi = new MachineInstruction();
        mi.Code = InstructionCode.Jump;
        mi.LabelType = labelType;
        mi.LabelLocation = labelLocation;
        mi.LabelID = id;
        return mi;
    }
    public static MachineInstruction JumpIfFalse(BooleanCondition condition, LabelLocationEnum labelLocation, ControlFlowType labelType, int id)
    {
        var mi = new MachineInstruction();
        mi.Code = InstructionCode.JumpIfFalse;
        mi.Condition = condition;
        mi.LabelType = labelType;
        mi.LabelLocation = labelLocation;
        mi.LabelID = id;
        return mi;
    }

    /// <summary>
    /// Each read of these properties builds a new instance, so two reads never yield the same
    /// object.
    /// </summary>
    public static MachineInstruction DebugSpace
    {
        get
        {
            var mi = new MachineInstruction();
            mi.Code = InstructionCode.DebugSpace;
            return mi;
        }
    }
    public static MachineInstruction ExitFunction
    {
        get
        {
            var mi = new MachineInstruction();
            mi.Code = InstructionCode.ExitFunction;
            return mi;
        }
    }

    public static MachineInstruction WaitStep
    {
        get
        {
            var mi = new MachineInstruction();
            mi.Code = InstructionCode.WaitStep;
            return mi;
        }
    }

    public static MachineInstruction NoOp
    {
        get
        {
            var mi = new MachineInstruction();
            mi.Code = InstructionCode.NoOp;
            return mi;
        }
    }

    public static MachineInstruction PopScope
    {
        get
        {
            var mi = new MachineInstruction();
            mi.Code = InstructionCode.PopScope;
            return mi;
        }
    }
    public static MachineInstruction PushScope
    {
        get
        {
            var mi = new MachineInstruction();
            mi.Code = InstructionCode.PushScope;
            return mi;
        }
    }

    public MachineInstruction SetIndex(int i)
    {
        Index = i;
        return this;
    }

    public MachineInstruction SetLabelID(int id)
    {
        LabelID = id;
        return this;
    }

    public MachineInstruction SetLineNumber(int lineNum)
    {
        LineNumber = lineNum;
        return this;
    }

    /// <summary>
    /// Joins LabelLocation, LabelType and LabelID with ", "; a jump resolves to a label only when
    /// this string matches exactly, and instructions without a label still produce one with id -1.
    /// </summary>
    public string GetLabelSigniture()
    {
        return LabelLocation + ", " + LabelType + ", " + LabelID;
    }

    /// <summary>
    /// Gives the payload text for display: body part or non-body action followed by Text for
    /// commands, the condition for jumps, and Text for anything else.
    /// </summary>
    public string GetFormattedVariableText()
    {
        switch (Code)
        {
            case InstructionCode.WhaleCMD:
                return WhaleCommandBodyPart.ToString() + " " + Text;
            case InstructionCode.WhaleNonBodyCMD:
                return WhaleNonBodyAction + " " + Text;
            case InstructionCode.Jump:
            case InstructionCode.JumpIfTrue:
            case InstructionCode.JumpIfFalse:
                // A jump built by Jump() has no condition and shows none.
                return Condition?.ToString() ?? string.Empty;
            default:
                return Text;
        }
    }

    public override string ToString()
    {
        return Code + ", \"" + GetFormattedVariableText() + "\"" + GetLabelSigniture() + " @ Line " + LineNumber + " @ Index " + Index;
    }
}


public static class InstructionCodeExtensions {
    /// <summary>
    /// Marks the three codes that SeekForwardUntilNewLine follows as jumps; any code not listed
    /// falls through to false.
    /// </summary>
    public static bool IsJumpCode(this MachineInstruction.InstructionCode c)
    {
        switch (c)
        {
            case MachineInstruction.InstructionCode.Jump:
            case MachineInstruction.InstructionCode.JumpIfFalse:
            case MachineInstruction.InstructionCode.JumpIfTrue:
                return true;
            default:
                return false;
        }
    }
}
