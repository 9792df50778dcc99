/// <summary>
/// Poses a body part can take; Very* follow Undefined, so inserting earlier renumbers them.
/// </summary>
public enum Position
{
	Straight,
	Up,
	Down,
	Left,
	Right,
	Forward,
	Back,
	Raised,
	Lowered,
	Open,
	Closed,
	Undefined,
	VeryUp,
	VeryDown,
	VeryLeft,
	VeryRight
}
