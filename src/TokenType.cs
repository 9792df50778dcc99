/// <summary>
/// Kinds of token a script line splits into, including comments, block bounds and malformed-command
/// markers; Undefined is the zero default.
/// </summary>
public enum TokenType
{
	Undefined,
	Set,
	SetRemainderHACK,
	FlowControl,
	BodyPart,
	NonBodyAction,
	NonBodyActionParameter,
	And,
	Comparitor,
	Variable,
	FunctionAndParameter,
	Wait,
	Return,
	CommentStart,
	CommentText,
	LineEnd,
	BlockStart,
	BlockEnd,
	MalformedBooleanCondition,
	MalformedWhaleCommand,
	WhiteSpace
}
