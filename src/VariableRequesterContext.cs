/// <summary>
/// Who is asking for a variable: the body whose readings are meant, and whether invisible
/// targets may be seen.
/// </summary>
public class VariableRequesterContext {
	public WhaleBody CallerBody;
	public bool CanSeeInvisibleTargets;
}
