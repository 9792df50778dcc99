/*
 * Water rendering flags; Simple is zero, Reflective and Refractive combine to 3.
 */
using System;

namespace LPWAsset
{
	[Flags]
	public enum WaterMode
	{
		Simple = 0,
		Reflective = 1,
		Refractive = 2
	}
}
