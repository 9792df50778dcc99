/// <summary>
/// Resolves a Variable from a TokenisedString, the tokenised text naming it.
/// </summary>
public interface IVariableLibrary
{
	Variable GetVariable(TokenisedString splitString);
}
