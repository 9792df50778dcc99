/*
 * Each frame, in edit mode too, copies font, style, size, alignment and, unless
 * ignoreRichTextSetting is set, rich-text support from one Text to another when both are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CopyTextSettings : MonoBehaviour {
	[SerializeField] Text copyFrom;
	[SerializeField] Text copyTo;
	[SerializeField] bool ignoreRichTextSetting;

	void Update() {
		if (copyFrom != null && copyTo != null) {
			copyTo.font = copyFrom.font;
			copyTo.fontStyle = copyFrom.fontStyle;
			copyTo.fontSize = copyFrom.fontSize;
			copyTo.alignment = copyFrom.alignment;
			if (!ignoreRichTextSetting) {
				copyTo.supportRichText = copyFrom.supportRichText;
			}
		}
	}
}
