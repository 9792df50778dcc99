using System;

/// <summary>
/// There is no zero member, so default(ForceAffectant) has no name. A value of 3 means Force and
/// Direct together.
/// </summary>
[Flags]
public enum ForceAffectant
{
	Force = 1,
	Direct = 2
}
