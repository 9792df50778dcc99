/// <summary>
/// Adds evaluation of an unevaluated Variable within a supplied Variable.Context to plain lookup.
/// </summary>
public interface IVariableLibraryWithUnknownContextEvaluation : IVariableLibrary
{
	Variable EvaluateVariable(Variable unevaluatedVariable, Variable.Context context);
}
