/// <summary>
/// Kinds of code block; an unset field defaults to ifStatement, the zero value, not other.
/// </summary>
public enum BlockType
{
	ifStatement,
	loop,
	whileLoop,
	doThings,
    other
}
