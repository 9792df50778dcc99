/// <summary>
/// Places a label can refer to; Undefined is the zero default.
/// </summary>
public enum LabelLocationEnum
{
	Undefined,
	Start,
	End,
	LoopStart,
	OnTrue,
	OnFalse,
	OnStop
}
