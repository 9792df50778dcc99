/*
 * Drives an editor panel with three inputs: function name, parameter name and code. LoadFunction
 * fills them from BehaviourMemory, or blanks them for "NEW BEHAVIOUR". The setters record the last
 * accepted text, so a canceled edit can be restored, and they clear CloseAttempted. Update watches
 * focus and caret positions each frame, so arrow keys at a field's edge move focus to a
 * neighbouring field. ReplaceBehaviourCodeTextNextFrame snapshots text and focus, then writes them
 * back one frame later.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BehaviourEditor : MonoBehaviour {
	public enum Field {
		Editor,
		FunctionName,
		ParameterName
	}

	[SerializeField] private WhaleCodeInputField whaleCodeInputText;
	[SerializeField] private InputField parameterField;
	[SerializeField] private InputField functionNameField;

	private bool _expanded = true;
	private bool _editable = true;
	/// <summary>
	/// Last accepted text of each field, written back when an edit is canceled.
	/// </summary>
	private string lastRecordedFunctionNameText = string.Empty;
	private string lastRecordedParameterText = string.Empty;

	public WhaleCodeInputField WhaleCodeInputText {
		get { return whaleCodeInputText; }
	}

	public InputField ParameterField {
		get { return parameterField; }
	}

	public InputField FunctionNameField {
		get { return functionNameField; }
	}

	/// <summary>
	/// Cleared by every setter and every name or parameter edit. The next-frame replace routine
	/// saves it and restores it afterwards.
	/// </summary>
	public bool CloseAttempted { get; set; }

	/// <summary>
	/// Is the whole editor window expanded (and visible)
	/// </summary>
	public bool Expanded {
		get { return _expanded; }
		set {
			_expanded = value;
			CanvasGroup cg = GetComponent<CanvasGroup>();

			// Fades the whole panel to 0 or 1 over 1.2 seconds.
			cg.DOFade(!_expanded ? 0 : 1, 1.2f);

			// wipe function name upon closing window
			if (!_expanded)
				FunctionNameField.text = string.Empty;

			CloseAttempted = false;
			// Every change of Expanded, closing included, puts focus on the code field with the
			// caret at 0.
			Focus(Field.Editor, 0);
		}
	}

	/// <summary>
	/// Function name text
	/// </summary>
	public string BehaviourName {
		get { return functionNameField.text; }
		set {
			CloseAttempted = false;
			lastRecordedFunctionNameText = value;
			functionNameField.text = value;
		}
	}

	public string ParameterName {
		get { return parameterField.text; }
		set {
			CloseAttempted = false;
			lastRecordedParameterText = value;
			parameterField.text = value;
		}
	}

	/// <summary>
	/// Code section of Behaviour Editor
	/// </summary>
	public string BehaviourCode {
		get { return whaleCodeInputText.BracedText; }
		set {
			Debug.Log("Behaviour Editor, setting functio code" + value);
			// Stays true only until LateUpdate of the same frame.
			editorWindowTextWasSetThisFrame = true;
			whaleCodeInputText.BracedText = value;
		}
	}

	public bool Editable {
		get { return _editable; }
		set {
			_editable = value;

			whaleCodeInputText.InputField.readOnly = !_editable;
			parameterField.readOnly = !_editable;
			functionNameField.readOnly = !_editable;
		}
	}

	/// <summary>
	/// Load a function by its function name
	/// </summary>
	/// <param name="functionName"></param>
	public void LoadFunction(string functionName) {
		// This name is a sentinel: it gives a blank, editable behaviour without querying memory.
		if (functionName == "NEW BEHAVIOUR") {
			BehaviourName = "NEW BEHAVIOUR";
			BehaviourCode = string.Empty;
			ParameterName = string.Empty;
			Editable = true;
		} else {
			Debug.Log("BehaviourEditor::LoadFunction " + functionName);
			BehaviourName = functionName;
			string inputParameters;
			// Memory matches stored names as prefixes of functionName, so data may belong to a
			// shorter stored name.
			FunctionData data = BehaviourMemory.LoadFunction(functionName, out inputParameters);
			if (data != null) {
				BehaviourCode = data.BracedFunctionCode;
				// Only the first parameter of the signature is shown; an empty signature leaves
				// the field blank.
				ParameterName = data.ParametersSigniture.Length > 0 ? data.ParametersSigniture[0] : string.Empty;
				Editable = data.Editable;
			} else {
				// An unknown name keeps the name but gives blank, editable code.
				BehaviourName = functionName;
				BehaviourCode = string.Empty;
				ParameterName = string.Empty;
				Editable = true;
			}
		}
	}

	private void Start() {
		functionNameField.onValueChanged.AddListener(OnFunctionNameTextChanged);
		parameterField.onValueChanged.AddListener(OnParameterTextChanged);
	}

	private void OnFunctionNameTextChanged(string text) {
		CloseAttempted = false;
		// Every accepted edit is upper-cased, e.g. "move" becomes "MOVE". A canceled edit reverts
		// to the last accepted text.
		if (functionNameField.wasCanceled)
			functionNameField.text = lastRecordedFunctionNameText;
		else {
			functionNameField.text = text.ToUpperInvariant();
			lastRecordedFunctionNameText = functionNameField.text;
		}
	}

	private void OnParameterTextChanged(string text) {
		CloseAttempted = false;
		if (parameterField.wasCanceled)
			parameterField.text = lastRecordedParameterText;
		else {
			parameterField.text = text.ToUpperInvariant();
			lastRecordedParameterText = parameterField.text;
		}
	}

	/// <summary>
	/// Updated only by Focus, not by clicking into a field.
	/// </summary>
	public Field FocusedField;
	public Field PrevFocusedField;
	private bool editorWindowTextWasSetThisFrame;

	/// <summary>
	/// The field last seen focused and its caret; these persist after focus is lost and feed the
	/// replace routine.
	/// </summary>
	private Field oldFocus;
	private int oldCarretPosition;
	
	
	
	/// <summary>
	/// Previous-frame positions, -1 until the first Update. Demanding that the caret was already at
	/// the edge last frame stops the arrow press that moves the caret onto the edge from also
	/// jumping to another field.
	/// </summary>
	private int oldInputFieldCaretPosition = -1;
	private int oldFunctionNameFieldCaretPosition = -1;
	private int oldParameterFieldCaretPosition = -1;
	private int oldParameterFieldSelectionAnchorPosition = -1;


	private void Update() {
		if (whaleCodeInputText.InputField.isFocused) {
			oldFocus = Field.Editor;
			oldCarretPosition = whaleCodeInputText.InputField.caretPosition;

			if (whaleCodeInputText.InputField.caretPosition == 0
			    && oldInputFieldCaretPosition == 0
			    && Input.GetKeyDown(KeyCode.UpArrow)) {
				// Up at the very start of the code returns to the previously focused field, or to
				// the function name if that was the code field itself.
				Focus(PrevFocusedField == Field.Editor ? Field.FunctionName : PrevFocusedField, 0);
			}
		}

		if (functionNameField.isFocused) {
			oldFocus = Field.FunctionName;
			oldCarretPosition = functionNameField.caretPosition;

			// Right at the end of the name, with the caret already there last frame, moves to the
			// parameter field.
			if (functionNameField.caretPosition == functionNameField.text.Length
			        && oldFunctionNameFieldCaretPosition == functionNameField.text.Length
			        && Input.GetKeyDown(KeyCode.RightArrow)) {
				Focus(Field.ParameterName, 0);
			}

			if (Input.GetKeyDown(KeyCode.DownArrow))
				Focus(Field.Editor, 0);
		}

		if (parameterField.isFocused) {
			oldFocus = Field.ParameterName;
			oldCarretPosition = parameterField.caretPosition;

			// Left needs both caret and selection anchor at 0, now and last frame, so a selection
			// reaching the start does not trigger the jump.
			if (parameterField.caretPosition == 0
			    && oldParameterFieldCaretPosition == 0
			    && parameterField.selectionAnchorPosition == 0
			    && oldParameterFieldSelectionAnchorPosition == 0
			    && Input.GetKeyDown(KeyCode.LeftArrow)) {
				Focus(Field.FunctionName, -1);
			}
			
			if (Input.GetKeyDown(KeyCode.DownArrow))
				Focus(Field.Editor, 0);
		}

		// Recorded after the checks, so next frame compares against this frame's positions.
		oldInputFieldCaretPosition = whaleCodeInputText.InputField.caretPosition;
		oldFunctionNameFieldCaretPosition = functionNameField.caretPosition;;
		oldParameterFieldCaretPosition = parameterField.caretPosition;;
		oldParameterFieldSelectionAnchorPosition = parameterField.selectionAnchorPosition;;
	}

	private void LateUpdate() {
		editorWindowTextWasSetThisFrame = false;
	}

	public void ReplaceBehaviourCodeTextNextFrame() {
		StartCoroutine(ReplaceBehaviourCodeTextNextFrameRoutine());
	}

	/// <summary>
	/// Text, focus and caret are captured now and written back after one frame, overwriting any
	/// field changes made in between. CloseAttempted is saved because the setters clear it.
	/// </summary>
	private IEnumerator ReplaceBehaviourCodeTextNextFrameRoutine() {
		bool closeAttempted = CloseAttempted;

		string codeText = BehaviourCode;
		string nameText = BehaviourName;
		string paramText = ParameterName;
		Field focus = oldFocus;
		int carretPos = oldCarretPosition;

		yield return null;

		BehaviourCode = codeText;
		BehaviourName = nameText;
		ParameterName = paramText;
		Focus(focus, carretPos);

		CloseAttempted = closeAttempted;
	}

	private Field CurrentlyFocused(out int carretPosition) {
		if (whaleCodeInputText.InputField.isFocused) {
			carretPosition = whaleCodeInputText.InputField.caretPosition;
			return Field.Editor;
		} else if (functionNameField.isFocused) {
			carretPosition = functionNameField.caretPosition;
			return Field.FunctionName;
		} else if (parameterField.isFocused) {
			carretPosition = parameterField.caretPosition;
			return Field.ParameterName;
		}

		carretPosition = 0;
		// When no field is focused, it returns -1 cast to Field, which is not a named value, with
		// caret 0.
		return (Field) (-1);
	}

	private void Focus(Field f, int caretPosition) {
		InputField fieldToFocus = null;
		switch (f) {
			case Field.Editor:
				fieldToFocus = whaleCodeInputText.InputField;
				break;
			case Field.FunctionName:
				fieldToFocus = functionNameField;
				break;
			case Field.ParameterName:
				fieldToFocus = parameterField;
				break;
		}

		// Only the code field gets its caret placed; the other fields are just selected, so
		// caretPosition is ignored for them.
		fieldToFocus.Select();
		if (f == Field.Editor)
			StartCoroutine(ChangeFocusToSinglePosition(fieldToFocus, caretPosition));

		PrevFocusedField = FocusedField;
		FocusedField = f;
	}

	public void FocusFunctionName() {
		Focus(Field.FunctionName, 0);
	}

	public void FocusEditor() {
		Focus(Field.Editor, 0);
	}

	/// <summary>
	/// Waits one frame after selection, then sets caret and anchor to the same index so nothing is
	/// selected. A negative position counts from the end: -1 on a 10-character text gives 9.
	/// </summary>
	private static IEnumerator ChangeFocusToSinglePosition(InputField inputField, int newCarretPosition) {
		yield return null;

		// some adjustment if new carret position is specified in reverse
		int actualCarretPosition = newCarretPosition >= 0
			? newCarretPosition
			: newCarretPosition + inputField.text.Length;

		inputField.caretPosition = actualCarretPosition;
		inputField.selectionAnchorPosition = actualCarretPosition;
	}
}
