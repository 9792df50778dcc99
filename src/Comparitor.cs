/// <summary>
/// Comparison operators plus left/right tests and constant True/False; Undefined is the zero
/// default.
/// </summary>
public enum Comparitor
{
	Undefined,
	NoOp,
	Equal,
	NotEqual,
	LessThan,
	GreaterThan,
	LessThanEqual,
	GreaterThanEqual,
	IsLeftOf,
	IsRightOf,
	True,
	False
}
