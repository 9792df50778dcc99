using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

//The whole point of this script is to expose the text drawing variables
//Unity doesn't have the necessary accessors
public class ExposedInputField : InputField {
	public void SetTextSilently(string newText) {
		// Clearing the validator while assigning stops it from rewriting or rejecting the new
		// text; it is restored afterwards.
		OnValidateInput cache = onValidateInput;
		onValidateInput = null;
		text = newText;
		onValidateInput = cache;
	}

	public int DrawStart() {
		return m_DrawStart;
	}
	public int DrawEnd() {
		return m_DrawEnd;
	}

	public int DrawCaretPosition() {
		// Caret position relative to the first drawn character, so 0 means the caret is at the
		// visible start.
		return caretPosition - PreDrawnText().Length;
	}

	public string PreDrawnText() {
		return text.Substring(0, m_DrawStart);
	}

	public string DrawnText() {
		// Clamps the end to the text length, since m_DrawEnd can exceed it after text shrinks.
		return text.Substring(m_DrawStart, Mathf.Min(m_DrawEnd, text.Length) - m_DrawStart);
	}

	public string PostDrawnText() {
		return text.Substring(Mathf.Min(m_DrawEnd, text.Length));
	}

}
