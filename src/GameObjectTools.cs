using UnityEngine;

/// <summary>
/// Object helpers that work both in play and in the editor, where Destroy is not allowed.
/// </summary>
public static class GameObjectTools
{
	public static void DestroyAllChildrenEditorSafe(Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.GetChild(i).gameObject;
			if (Application.isPlaying)
			{
				Object.Destroy(child);
			}
			else
			{
				Object.DestroyImmediate(child);
			}
		}
	}

	public static GameObject InstantiateEditorSafe(GameObject original)
	{
		return Object.Instantiate(original);
	}
}
