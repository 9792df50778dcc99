// Stand-in for UnityEngine.UI.InputField (Unity UI, not available here): a text field that really edits.
using System;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// One field at a time has the focus (InputField.Focused); key events typed through ProcessEvent edit its text at
	/// the caret. onValueChanged fires on each change of the text, onEndEdit when the focus ends (Enter in a
	/// single-line field, Escape, another field taking the focus, disabling). Escape restores the text the field
	/// had when it last activated. The visible window m_DrawStart..m_DrawEnd is the whole text.
	/// </summary>
	public class InputField : Selectable
	{
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		public class OnChangeEvent : UnityEvent<string> { }

		public class SubmitEvent : UnityEvent<string> { }

		/// <summary>The field that has the focus, or null.</summary>
		public static InputField Focused { get; private set; }

		public Text textComponent;
		public Graphic placeholder;
		public bool readOnly;
		public LineType lineType = LineType.SingleLine;
		public OnValidateInput onValidateInput;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		protected int m_DrawStart;
		protected int m_DrawEnd;

		string m_Text = string.Empty;
		string originalText = string.Empty;
		int anchor;
		int caret;
		bool shouldActivateNextUpdate;

		public bool isFocused {
			get { return Focused == this; }
		}

		public bool wasCanceled { get; private set; }

		public string text {
			get { return m_Text; }
			set {
				string newText = value ?? string.Empty;
				if (onValidateInput != null) {
					var validated = new StringBuilder();
					foreach (char c in newText) {
						char added = onValidateInput(validated.ToString(), validated.Length, c);
						if (added != '\0') validated.Append(added);
					}
					newText = validated.ToString();
				}
				SetText(newText);
			}
		}

		public int caretPosition {
			get { return caret; }
			set { caret = anchor = Mathf.Clamp(value, 0, m_Text.Length); }
		}

		public int selectionAnchorPosition {
			get { return anchor; }
			set { anchor = Mathf.Clamp(value, 0, m_Text.Length); }
		}

		public override void Select()
		{
			ActivateInputField();
		}

		/// <summary>Takes the focus (ending the edit of the field that had it) and selects all the text; wasCanceled and the text Escape restores are reset when it activates, in its next LateUpdate.</summary>
		public void ActivateInputField()
		{
			if (!isActiveAndEnabled) return;
			shouldActivateNextUpdate = true;
			if (Focused == this) return;
			if (Focused != null) Focused.DeactivateInputField();
			Focused = this;
			anchor = 0;
			caret = m_Text.Length;
		}

		void LateUpdate()
		{
			if (!shouldActivateNextUpdate) return;
			shouldActivateNextUpdate = false;
			wasCanceled = false;
			originalText = m_Text;
		}

		internal void DeactivateInputField()
		{
			if (Focused != this) return;
			Focused = null;
			if (wasCanceled) text = originalText;
			onEndEdit.Invoke(m_Text);
		}

		void OnDisable()
		{
			DeactivateInputField();
		}

		public void MoveTextEnd(bool shift)
		{
			caret = m_Text.Length;
			if (!shift) anchor = caret;
		}

		public void ProcessEvent(Event e)
		{
			int start = Math.Min(anchor, caret), end = Math.Max(anchor, caret);
			switch (e.keyCode) {
				case KeyCode.Return:
					if (lineType == LineType.MultiLineNewline) Type('\n');
					else DeactivateInputField();
					return;
				case KeyCode.Escape:
					wasCanceled = true;
					DeactivateInputField();
					return;
				case KeyCode.Backspace:
				case KeyCode.Delete:
					if (readOnly) return;
					if (start == end) {
						if (e.keyCode == KeyCode.Backspace && start > 0) start--;
						else if (e.keyCode == KeyCode.Delete && end < m_Text.Length) end++;
						else return;
					}
					caret = anchor = start;
					SetText(m_Text.Remove(start, end - start));
					return;
				case KeyCode.LeftArrow:
					caret = anchor = start < end ? start : Math.Max(0, caret - 1);
					return;
				case KeyCode.RightArrow:
					caret = anchor = start < end ? end : Math.Min(m_Text.Length, caret + 1);
					return;
				case KeyCode.UpArrow:
				case KeyCode.DownArrow:
					caret = anchor = LineMove(e.keyCode == KeyCode.UpArrow ? -1 : 1);
					return;
				case KeyCode.Home:
					caret = anchor = 0;
					return;
				case KeyCode.End:
					MoveTextEnd(false);
					return;
			}
			if (e.character != '\0') Type(e.character);
		}

		/// <summary>The caret moved a line up (-1) or down (1), keeping its column; past the first or last line it goes to the text's start or end.</summary>
		int LineMove(int direction)
		{
			int lineStart = LineStart(caret);
			int target;
			if (direction < 0) {
				if (lineType == LineType.SingleLine || lineStart == 0) return 0;
				target = LineStart(lineStart - 1);
			} else {
				int lineEnd = m_Text.IndexOf('\n', caret);
				if (lineType == LineType.SingleLine || lineEnd < 0) return m_Text.Length;
				target = lineEnd + 1;
			}
			int targetEnd = m_Text.IndexOf('\n', target);
			if (targetEnd < 0) targetEnd = m_Text.Length;
			return Math.Min(target + caret - lineStart, targetEnd);
		}

		int LineStart(int index)
		{
			return index == 0 ? 0 : m_Text.LastIndexOf('\n', index - 1) + 1;
		}

		/// <summary>Types a character at the caret, replacing the selection; the validator may change or drop it.</summary>
		void Type(char c)
		{
			if (readOnly) return;
			int start = Math.Min(anchor, caret), end = Math.Max(anchor, caret);
			if (onValidateInput != null) c = onValidateInput(m_Text, start, c);
			if (c == '\0') return;
			caret = anchor = start + 1;
			SetText(m_Text.Remove(start, end - start).Insert(start, c.ToString()));
		}

		void SetText(string newText)
		{
			if (newText == m_Text) return;
			m_Text = newText;
			if (textComponent != null) textComponent.text = m_Text;
			caret = Math.Min(caret, m_Text.Length);
			anchor = Math.Min(anchor, m_Text.Length);
			m_DrawStart = 0;
			m_DrawEnd = m_Text.Length;
			onValueChanged.Invoke(m_Text);
		}
	}
}
