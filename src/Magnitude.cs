/*
 * Full or half strength; Full is zero, so it is the default.
 */
using System;

public enum Magnitude
{
	Full,
	Half
}
