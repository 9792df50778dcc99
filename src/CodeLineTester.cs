/*
 * Debug component that re-tokenises debugCommand on every Update, including in edit mode, and
 * writes a report to debugCommandOutput. It tries tokenising the input as a boolean condition
 * first, and falls back to tokenising it as a variable when the first token is
 * MalformedBooleanCondition. A single-variable input also lists the variables from
 * Keywords.GetVariablesFromKeyWord. In play mode it resolves variable tokens through the player's
 * Mind; for "variable comparator variable" input it shows both resolved sides and Mind's
 * evaluation of the condition.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[ExecuteInEditMode]
public class CodeLineTester : MonoBehaviour {
	public string debugCommand = string.Empty;

	[MultilineAttribute(16), ReadOnly]
	public string debugCommandOutput = string.Empty;

	[HideInEditorMode, Button("ForceUpdate")]
	void DisplayDebugCommand() {
		// The field is uppercased in place, so the text in the inspector is rewritten too.
		debugCommand = debugCommand.ToUpper();
		if (debugCommand == string.Empty) {
			debugCommandOutput = "-";
			return;
		}

		var tokens = new System.Collections.Generic.List<Token>(Tokeniser.TokeniseBooleanCondition(debugCommand, Tokeniser.TokeniserOptions.None));
		if (tokens.Count >= 1 && tokens[0].tokenType == TokenType.MalformedBooleanCondition) {
				// not a boolean conditional, maybe it's a variable?
			tokens = new System.Collections.Generic.List<Token>(Tokeniser.TokeniseVariable(this.debugCommand, Tokeniser.TokeniserOptions.None));
		}

		this.debugCommandOutput = 
			"Token Count: " + tokens.Count + " \n" +
			string.Join(" ", tokens.ConvertAll((Token t) => { return $"\"{t.tokenOrigText}\"({t.tokenType})"; } ).ToArray()) +"\n"
		;

		if (tokens.Count == 1 && tokens[0].tokenType == TokenType.Variable) {
			string parsedName;
			var vars = Keywords.GetVariablesFromKeyWord(debugCommand, out parsedName);
			this.debugCommandOutput += "Parsed Name: " + parsedName + "\n";
			foreach (Variable v in vars) {
				this.debugCommandOutput += v.ToString() + "\n";
			}
		}

		// WhalePlayer.PlayerInstance is only used past this point, so edit mode stops here.
		if (Application.isPlaying == false) {
			return;  // The following wont work until game is playing
		}

		foreach (var token in tokens) {
			if (token.tokenType == TokenType.Variable) {
				var variable = WhalePlayer.PlayerInstance.Mind.GetVariableSilentWithString(token.tokenStringData);
				this.debugCommandOutput += token.tokenStringData + " -> " + (variable == null ? "null / could not parse" : variable.ToString());
			}
			else {
				this.debugCommandOutput += token.tokenOrigText;
			}
			this.debugCommandOutput += "\n";
		}

		// Only the first three tokens are used; any further tokens are ignored.
		if (tokens.Count >= 3 && tokens[0].tokenType == TokenType.Variable && tokens[1].tokenType == TokenType.Comparitor  && tokens[2].tokenType == TokenType.Variable) {
			var conditional = new BooleanCondition(tokens[0].tokenStringData, (Comparitor)tokens[1].tokenEnumData, tokens[2].tokenStringData, this.debugCommand);
			var leftVariable = WhalePlayer.PlayerInstance.Mind.GetVariableSilentWithString(conditional.Variable1);
			var rightVariable = WhalePlayer.PlayerInstance.Mind.GetVariableSilentWithString(conditional.Variable2);
			if (leftVariable != null && rightVariable != null) {
				// As in BooleanCondition, a side is evaluated only when the other side supplies a
				// context; two unevaluated sides are shown as they are.
				if (leftVariable.Type == Variable.ValueType.Unevaluated && rightVariable.Type != Variable.ValueType.Unevaluated ) {
					leftVariable = leftVariable.GetEvaluatedVariableForContext(rightVariable.ValueContext);
				}
				if (rightVariable.Type == Variable.ValueType.Unevaluated && leftVariable.Type != Variable.ValueType.Unevaluated ) {
					rightVariable = rightVariable.GetEvaluatedVariableForContext(leftVariable.ValueContext);
				}
				
			}
			// The result comes from Mind.EvaluateBooleanCondition on the condition itself, not
			// from the variables converted above for display.
			this.debugCommandOutput += "\n--->\n\n" + conditional.Variable1 + "\n(" + (leftVariable == null ? "null" : leftVariable.ToString()) + ")\n" + conditional.Comparitor +"\n" + conditional.Variable2 +"\n(" + (rightVariable == null ? "null" : rightVariable.ToString())  + ") \n=> " + WhalePlayer.PlayerInstance.Mind.EvaluateBooleanCondition(conditional);
		}
	}

	private void Update() {
		this.DisplayDebugCommand();
	}
}
