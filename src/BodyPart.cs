/// <summary>
/// Targetable body parts; Undefined is last, so default(BodyPart) is Body, not Undefined.
/// </summary>
public enum BodyPart
{
	Body,
	Tail,
	LeftFlipper,
	RightFlipper,
	BothFlippers,
	Jaw,
	Undefined
}
