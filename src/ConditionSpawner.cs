/*
 * Mirrors BlockStack pushes and pops in the UI. Each pushed BlockData spawns a container under
 * this object and a ConditionDisplay under conditionParent, stored under the data's hash code; the
 * matching pop marks that display false and drops the entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConditionSpawner : MonoBehaviour {
	[Header("References")]
	public Transform conditionParent;
	[Header("Prefabs")]
	public ConditionContainer conditionContainerPrefab;
	public ConditionDisplay conditionPrefab;

	/// <summary>
	/// A second push whose hash is already stored throws in Add, and a pop with no stored entry
	/// throws KeyNotFoundException.
	/// </summary>
	Dictionary<int, ConditionDisplay> conditions;

	void Awake() {
		BlockStack.OnPushBlock += PushCondition;
		BlockStack.OnPopBlock += PopCondition;

		conditions = new Dictionary<int, ConditionDisplay>();
	}

	void OnDestroy() {
		BlockStack.OnPushBlock -= PushCondition;
		BlockStack.OnPopBlock -= PopCondition;
	}

	void PushCondition(BlockData data) {
		conditions.Add(data.GetHashCode(), SpawnCondition(data));
	}

	void PopCondition(BlockData data) {
		conditions[data.GetHashCode()].SetToFalse();
		conditions.Remove(data.GetHashCode());
	}

	ConditionDisplay SpawnCondition(BlockData data) {
		ConditionContainer cContainer = Instantiate(conditionContainerPrefab.gameObject, transform).GetComponent<ConditionContainer>();
		ConditionDisplay cDisplay = Instantiate(conditionPrefab.gameObject, conditionParent).GetComponent<ConditionDisplay>();
		cDisplay.Initialize(data, cContainer);

		return cDisplay;
	}


}
