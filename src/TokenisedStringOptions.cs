/// <summary>
/// Tokenising options; None is zero and IgnoreWhiteSpaces is 1, without Flags.
/// </summary>
public enum TokenisedStringOptions
{
	None,
	IgnoreWhiteSpaces = 1
}
