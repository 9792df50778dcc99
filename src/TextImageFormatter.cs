/*
 * Expands bracketed key codes in a string into rich-text sprite tags. A static list of code and
 * tag pairs is built once, before first use. The extension method then replaces every occurrence
 * of each code in turn.
 */
using System.Collections.Generic;

public static class TextImageFormatter
{
	private static List<KeyCodePair> keyCodePairs;

	static TextImageFormatter()
	{
		keyCodePairs = new List<KeyCodePair>();
		keyCodePairs.Add(new KeyCodePair() { code = "[ENTER]", richText = "<sprite name=\"enter\">" });

		keyCodePairs.Add(new KeyCodePair() { code = "[UP]", richText = "<sprite name=\"up\">" });

		keyCodePairs.Add(new KeyCodePair() { code = "[DOWN]", richText = "<sprite name=\"down\">" });

		keyCodePairs.Add(new KeyCodePair() { code = "[SHIFT]", richText = "<sprite name=\"shift\">" });

		keyCodePairs.Add(new KeyCodePair() { code = "[TAB]", richText = "<sprite name=\"tab\">" });
		keyCodePairs.Add(new KeyCodePair() { code = "[Y]", richText = "<sprite name=\"y\">" });
		keyCodePairs.Add(new KeyCodePair() { code = "[N]", richText = "<sprite name=\"n\">" });
		keyCodePairs.Add(new KeyCodePair() { code = "[Q]", richText = "<sprite name=\"q\">" });
		keyCodePairs.Add(new KeyCodePair() { code = "[ESC]", richText = "<sprite name=\"esc\">" });
		keyCodePairs.Add(new KeyCodePair() { code = "[WIN]", richText = "<sprite name=\"win\">" });
		keyCodePairs.Add(new KeyCodePair() { code = "[APPLE]", richText = "<sprite name=\"apple\">" });
	}
	
	/// <summary>
	/// If any text matches key code, replace with corresponding richText representation.
	/// e.g. "[SHIFT]" becomes "<sprite name="shift">"
	/// </summary>
	public static string ReplaceKeys(this string text)
	{
		string result = text;
		// Replacements run in list order, each on the output of the previous one. Matching is
		// case-sensitive, so "[enter]" is left as is. Text with no codes comes back equal to the
		// input.
		foreach (var pair in keyCodePairs)
		{
			result = result.Replace(pair.code, pair.richText);
		}
		return result;
	}
}
