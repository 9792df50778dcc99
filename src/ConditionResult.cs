/// <summary>
/// Outcome of a condition check; True is zero, so default(ConditionResult) reads as True.
/// </summary>
public enum ConditionResult
{
	True,
	False,
	DidNotParse,
	Undefined,
	InvalidContext
}
