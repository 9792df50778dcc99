// The screen of the start: the visible on-screen texts (Text and TextMeshPro, active, enabled, not
// faded out by its colour or a CanvasGroup), printed as "object name: text" when they change.
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenPrinter
{
	readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();

	public static List<KeyValuePair<Component, string>> VisibleTexts()
	{
		var texts = new List<KeyValuePair<Component, string>>();
		foreach (Text text in Object.FindObjectsOfType<Text>())
			if (Visible(text)) texts.Add(new KeyValuePair<Component, string>(text, text.text));
		foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>())
			if (Visible(text)) texts.Add(new KeyValuePair<Component, string>(text, text.text));
		return texts;
	}

	/// <summary>The text shown by the visible object of that name, or null.</summary>
	public static string Shown(string objectName)
	{
		foreach (var pair in VisibleTexts())
			if (pair.Key.name == objectName) return pair.Value;
		return null;
	}

	static bool Visible(Graphic text)
	{
		if (!text.enabled || text.color.a <= 0.01f) return false;
		for (Transform t = text.transform; t != null; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha <= 0.01f) return false;
		}
		return true;
	}

	public void PrintChanges(TextWriter output)
	{
		var visible = VisibleTexts();
		foreach (var pair in visible) {
			string old;
			if (string.IsNullOrEmpty(pair.Value) || (shown.TryGetValue(pair.Key, out old) && old == pair.Value)) continue;
			output.WriteLine(pair.Key.name + ": " + pair.Value);
		}
		// A text that was hidden is printed again when it shows.
		shown.Clear();
		foreach (var pair in visible) shown[pair.Key] = pair.Value;
	}
}
