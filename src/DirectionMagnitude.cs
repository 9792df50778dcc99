/// <summary>
/// Up or down at full or half strength; Still is the zero default.
/// </summary>
public enum DirectionMagnitude
{
	Still,
	FullUp,
	FullDown,
	HalfUp,
	HalfDown
}
