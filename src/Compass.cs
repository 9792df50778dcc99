/// <summary>
/// Sixteen compass points clockwise from North; each short alias shares its long name's value, so
/// E, East and 4 are equal.
/// </summary>
public enum Compass
{
	North,
	NorthNorthEast,
	NorthEast,
	EastNorthEast,
	East,
	EastSouthEast,
	SouthEast,
	SouthSouthEast,
	South,
	SouthSouthWest,
	SouthWest,
	WestSouthWest,
	West,
	WestNorthWest,
	NorthWest,
	NorthNorthWest,
	N = 0,
	NNE,
	NE,
	ENE,
	E = 4,
	ESE,
	SE,
	SSE,
	S = 8,
	SSW,
	SW,
	WSW,
	W = 12,
	WNW,
	NW,
	NNW
}
