/// <summary>
/// True when the context shares any flag with the given flag.
/// </summary>
public static class VariableExtensions
{
    public static bool HasFlag(this Variable.Context t, Variable.Context flag)
    {
        return (t & flag) != (Variable.Context)0;
    }
}
