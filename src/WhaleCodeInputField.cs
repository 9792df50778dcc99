/*
 * Wraps an exposed input field so code is typed in upper case and stored without braces, using
 * indentation only. Update forces the text to upper case every frame, in edit mode as well.
 * LateUpdate then records the text, so a cancelled edit can fall back to the last recorded value.
 * BracedText converts between the indented form shown in the field and the braced form, using
 * 4-space indents both ways.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A TMP InputField packed with do-able extensions:
/// * Indentation
/// * Upper-case character control
/// * Brace ('{' '}') parsing
/// </summary>
[ExecuteInEditMode]
public class WhaleCodeInputField : MonoBehaviour
{
	public string BracedText
	{
		get
		{
			// After a cancel, the text recorded in the previous LateUpdate is used instead of the
			// field's text.
			var correctText = !inputField.wasCanceled ? inputField.text : lastSavedText;
			return FormattedText.GetBracedCodeFromIndented(correctText, 4);
		}
		set
		{
			inputField.text = ConvertFromBraceStyleToIndentStyle(value, 4);
		}
	}
	public ExposedInputField InputField { get { return inputField; } }

	[SerializeField]
	private ExposedInputField inputField;
	[SerializeField]
	private AutoCorrectUI autoCorrect;

	private string lastSavedText;

	private void Update()
	{
		inputField.SetTextSilently(inputField.text.ToUpper());
	}

	private void LateUpdate()
	{
		lastSavedText = inputField.text;
	}

	private static string ConvertFromBraceStyleToIndentStyle(string braceStyle, int indentSize)
	{
		string indentStyle = WhaleCodeCompiler.GetExpandedAndFormattedCode(braceStyle, indentSize);

		var splitCode = new List<string>(indentStyle.Split('\n'));

		// The code is expanded and formatted first, so each brace sits on its own line. Lines
		// holding only "{" or "}" are then dropped, leaving indentation as the only block marker.
		splitCode.RemoveAll(l => l.Trim() == "}" || l.Trim() == "{");
		return string.Join("\n", splitCode.ToArray());
	}
}
