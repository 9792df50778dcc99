using UnityEngine;

/// <summary>
/// What a sound pulse carries to its listeners: where it started, what sent it, and the name of
/// the target it was sung at (null when none).
/// </summary>
public class WhaleSoundInfo
{
	public Vector3 Origin;
	public GameObject SourceObject;
	public string TargetObject;
}
