/// <summary>
/// Kinds of script control-flow line; Undefined is the zero default for unset values.
/// </summary>
public enum ControlFlowType
{
	Undefined,
	Line,
	If,
	ElseIf,
	Else,
	While,
	Loop,
	Do,
	StopWhen
}
