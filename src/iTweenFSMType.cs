/// <summary>
/// all is 0, so an unset iTweenFSMType defaults to all.
/// </summary>
public enum iTweenFSMType
{
	all,
	move,
	rotate,
	scale,
	shake,
	position,
	value,
	look
}
