/*
 * Mirrors an input field's drawn text into this Text component through
 * SyntaxHighlighting.GetHighlitText, every frame while playing and in the editor only when
 * editorTextUpdate or forceOneTextUpdate is set. The field's own text is made transparent unless
 * showBackGround is on, so only the highlighted copy is seen while the field still handles typing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Text))]
public class HighlitText : MonoBehaviour {

	[SerializeField]
	ExposedInputField inputField;

	[SerializeField]
	Text highlitText;


	public bool editorTextUpdate = true;
	public bool forceOneTextUpdate = false;

	public bool showBackGround = false;

	void Start () {
		highlitText = GetComponent<Text>();
		if (Application.isPlaying) {
			inputField.onValidateInput += Validate;
		}
	}

	// Update is called once per frame
	void Update () {
		if (!Application.isPlaying) {
			if (editorTextUpdate || forceOneTextUpdate) {
				// Cleared before refreshing so the forced update happens exactly once.
				forceOneTextUpdate = false;
				CopyTextSyntaxHighlightingAndFormat();
			}
		} else {
			CopyTextSyntaxHighlightingAndFormat();
		}

	}

	bool validating = false;

	/// <summary>
	/// Returns the typed character unchanged, so input is never altered or rejected here.
	/// </summary>
	char Validate (string text, int charIndex, char addedChar) {
		return addedChar;
	}

	void CopyTextSyntaxHighlightingAndFormat() {
		if (inputField != null) {
			if (highlitText == null) {
				highlitText = GetComponent<Text>(); //We need this guard, because it is possible that Awake() is not called before OnValidate 
			}
			var text = inputField.textComponent;
			var placeholder = inputField.placeholder as Text;
			highlitText.text = SyntaxHighlighting.GetHighlitText(inputField.DrawnText());

			// Alpha 0 hides the raw field text without disabling it; showBackGround sets alpha 1
			// so both can be compared.
			text.color = new Color(0,0,0, (float)(!showBackGround ? 0 : 1));
		}
	}

	string CleanLine(string s, int fontSize) {
		var fl = "<size=" + fontSize + ">";
		var fr = "</size>";
		return "<size=" + fontSize + ">" + s.Replace(fl, string.Empty).Replace(fr, string.Empty) + "</size>";
	}
}
