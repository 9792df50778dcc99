/// <summary>
/// Starts moving toward a given ViewTarget, or removes the current target.
/// </summary>
public interface IViewTargetMoverToTarget
{
	void MoveToTarget(ViewTarget viewTarget);

	void RemoveTarget();
}
