/// <summary>
/// Two-valued direction of change; Increasing is zero, so it is the default.
/// </summary>
public enum Direction
{
	Increasing,
	Decreasing
}
