using DG.Tweening;
using UnityEngine;

/// <summary>
/// The behaviour list panel (LIST): a row for each saved behaviour not hidden from the list,
/// rebuilt each time the panel opens. Fades in and out as CanvasGroupDisplay does.
/// </summary>
public class BehaviorList : MonoBehaviour
{
	[SerializeField] FunctionUI rowPrefab;
	[SerializeField] Transform rowHolder;

	bool _expanded = true;

	public bool Expanded
	{
		get
		{
			return _expanded;
		}
		set
		{
			if (value != _expanded)
			{
				_expanded = value;
				GetComponent<CanvasGroup>().DOFade(_expanded ? 1 : 0, 1.2f);

				if (_expanded)
				{
					Refresh();
				}
			}
		}
	}

	void Refresh()
	{
		GameObjectTools.DestroyAllChildrenEditorSafe(rowHolder);

		foreach (FunctionData function in BehaviourMemory.GetFunctionList())
		{
			if (function.HiddenInList)
			{
				continue;
			}

			// A behaviour with a parameter shows it after the name, as it is called: "APPROACH TARGET".
			string shownName = function.Name.Trim();
			if (function.ParametersSigniture != null)
			{
				foreach (string parameter in function.ParametersSigniture)
				{
					if (!string.IsNullOrEmpty(parameter))
					{
						shownName += " " + parameter.ToUpper();
					}
				}
			}

			FunctionUI row = Instantiate(rowPrefab, rowHolder);
			row.gameObject.SetActive(true);
			row.SetName(shownName);
		}
	}
}
