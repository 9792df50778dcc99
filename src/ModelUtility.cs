using UnityEngine;

/// <summary>
/// Finds the joints of the whale model below it by name.
/// </summary>
public class ModelUtility : MonoBehaviour
{
	[SerializeField] Transform root;

	public Transform GetRoot()
	{
		return root;
	}

	/// <summary>
	/// The first transform of that name at or below the root, or null when there is none.
	/// </summary>
	public Transform GetJoint(string jointName)
	{
		return FindInChildren(root, jointName);
	}

	static Transform FindInChildren(Transform parent, string jointName)
	{
		if (parent.name == jointName)
		{
			return parent;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform found = FindInChildren(parent.GetChild(i), jointName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
