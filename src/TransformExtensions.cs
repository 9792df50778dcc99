/*
 * Extension methods that set one coordinate of a transform's position, local z or world y, keeping
 * the other two.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static void SetLocalZ(this Transform transform, float z)
	{
		Vector3 position = transform.localPosition;
		// Vector3 is a struct, so the copy is changed and then assigned back whole.
		position.z = z;
		transform.localPosition = position;
	}

	public static void SetGlobalY(this Transform transform, float y)
	{
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}
}
