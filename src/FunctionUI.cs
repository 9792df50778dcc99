/*
 * Shows one function's name in a list entry; setting Highlit turns both highlight images on or off
 * together and swaps the name between the normal and highlighted colours, while the getter reads
 * only the first image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FunctionUI : MonoBehaviour {

	[SerializeField]
	Text functionName;

	[SerializeField]
	Image selectionHighlightUI;

	[SerializeField]
	Image selectionHighlightLine;

	[SerializeField]
	Color normalTextColor;

	[SerializeField]
	Color highlitTextColor;

	public void SetName(string name) {
		functionName.text = name;
	}

	public bool Highlit {
		get {
			return selectionHighlightUI.enabled;
		}
		set {
			selectionHighlightUI.enabled = value;
			selectionHighlightLine.enabled = value;
			functionName.color = !value ? normalTextColor : highlitTextColor;
		}
	}

}
