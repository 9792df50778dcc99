using System;

/// <summary>
/// There is no zero member. Acceleration | Velocity equals 3 when both apply.
/// </summary>
[Flags]
public enum ForceAffector
{
	Acceleration = 1,
	Velocity = 2
}
