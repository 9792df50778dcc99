/// <summary>
/// Sets a flag choosing whether movement stops near its target.
/// </summary>
public interface IViewTargetStopAtTarget
{
	void SetStopNearTargetFlag(bool stopNearTarget);
}
