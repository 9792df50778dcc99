/// <summary>
/// Undefined is 5 and FaceNorthDebug follows at 6. The default value is Exhale.
/// </summary>
public enum WhaleNonBodyAction
{
	Exhale,
	Inhale,
	Sing,
	Halt,
	Reset,
	Undefined,
	FaceNorthDebug
}
