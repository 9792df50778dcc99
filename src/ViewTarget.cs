using UnityEngine;

/// <summary>
/// A named point that console code and the game can refer to by name (LOOK AT, APPROACH, DISTANCE
/// TO, FOLLOW). Invisible targets are found only by callers that may see them.
/// </summary>
public class ViewTarget : MonoBehaviour
{
	public string TargetName;
	public bool isInvisible;

	/// <summary>
	/// The point to look or move at: a component beside this one that provides a focus position,
	/// else this object's own position.
	/// </summary>
	public Vector3 FocusPosition
	{
		get
		{
			IViewTargetFocusPosition focus = GetComponent<IViewTargetFocusPosition>();
			return focus != null ? focus.Position : transform.position;
		}
	}

	/// <summary>
	/// Finds an active target by name. Names compare ignoring case and surrounding spaces and
	/// underscores, so "player" finds "___PLAYER___". Returns null when none matches.
	/// </summary>
	public static ViewTarget Find(string name, bool canSeeInvisible = true)
	{
		string wanted = CleanName(name);
		if (wanted == string.Empty)
		{
			return null;
		}

		foreach (ViewTarget target in FindObjectsOfType<ViewTarget>())
		{
			if ((canSeeInvisible || !target.isInvisible) && CleanName(target.TargetName) == wanted)
			{
				return target;
			}
		}
		return null;
	}

	static string CleanName(string name)
	{
		return name == null ? string.Empty : name.Trim().Trim('_').Trim().ToUpper();
	}
}
