/*
 * Turns plain text into rich text by wrapping each token in a colour tag chosen by its token type.
 * Awake stores the component in a static instance and builds a token-type to RGB hex lookup from
 * the inspector list. The static GetHighlitText then tokenises each line, including spaces, and
 * rejoins the lines with newlines. Awake has to run before any call, because the lookup must
 * already exist.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SyntaxHighlighting : MonoBehaviour {
	[System.Serializable]
	public class ColoredToken {
		public Color colour;
		public List<TokenType> tokenTypes;
	}

	[SerializeField]
	private List<ColoredToken> coloredTokenList;

	private Dictionary<TokenType, string> coloredTokenHexCodeDictionary;

	private static SyntaxHighlighting Instance { get; set; }

	void Awake() {
		Instance = this;

		coloredTokenHexCodeDictionary = new Dictionary<TokenType, string>();

		RefreshDictionary();
	}

	[ContextMenu("Refresh Keywords")]
	private void RefreshDictionary() {

		coloredTokenHexCodeDictionary.Clear();

		foreach (var coloredToken in coloredTokenList) {
			foreach (var tokenType in coloredToken.tokenTypes) {
				// The hex string holds six RGB digits with alpha dropped; a token type listed in
				// several entries keeps the colour of the last one.
				coloredTokenHexCodeDictionary[tokenType] = ColorUtility.ToHtmlStringRGB(coloredToken.colour);
			}
		}
	}


	private static bool StringEndsWith(string s, string postfix) {
		// A postfix longer than the string can't match, and an empty postfix matches any string.
		if (postfix.Length > s.Length)
			return false;

		for (int i = 0; i < postfix.Length; i++) {
			if (s[s.Length - 1 - i] != postfix[postfix.Length - 1 - i]) {
				return false;
			}
		}

		return true;
	}

	private static string StringConcat(params string[] parts) {
		var sb = new StringBuilder();

		foreach (var part in parts) {
			sb.Append(part);
		}

		return sb.ToString();
	}

	public static string GetHighlitText(string inputText) {
		var lines = inputText.Split('\n');

		for (int j = 0; j < lines.Length; j++) {
			var tokens = new List<Token>(Tokeniser.TokeniseLine(lines[j], Tokeniser.TokeniserOptions.IncludeSpaces));

			var highlitedLine = string.Empty;

			foreach (Token token in tokens) {
				if (Instance.coloredTokenHexCodeDictionary.ContainsKey(token.tokenType)) {
					highlitedLine += StringConcat("<color=#", Instance.coloredTokenHexCodeDictionary[token.tokenType], ">", token.tokenOrigText, "</color>");
				} else {
					highlitedLine += token.tokenOrigText;
				}
			}

			lines[j] = highlitedLine;
		}

		var remerged = string.Join("\n", lines);

		return remerged;
	}

	private static char GetHex(int i) {
		var HexChars = "0123456789ABCDEF";

		return HexChars[i];
	}
}
