/*
 * Flag set of value modifiers; CapValue and ThesholdToValue can combine, None is zero.
 */
using System;

[Flags]
public enum AffectantModifier
{
	None = 0,
	CapValue = 1,
	ThesholdToValue = 2
}
