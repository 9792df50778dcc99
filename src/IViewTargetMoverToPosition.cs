/*
 * Moves to a world position either instantly by teleport or by natural movement.
 */
using UnityEngine;

public interface IViewTargetMoverToPosition
{
	void TeleportToPosition(Vector3 worldPosition);

	void MoveNaturallyToPosition(Vector3 worldPosition);
}
