/*
 * Exposes one Vector3 Position that a view can focus on.
 */
using UnityEngine;

public interface IViewTargetFocusPosition
{
	Vector3 Position { get; }
}
