// The keyboard of the start: a typed line goes into the focused input field and ends with Enter;
// a line "[Key]" or "[Key+Key]" presses those KeyCodes for one frame, "[Key] 2" holds them for two seconds.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Event = UnityEngine.Event;

public static class Keyboard
{
	public static void Type(string line)
	{
		string trimmed = line.Trim();
		int close = trimmed.IndexOf(']');
		float seconds = 0;
		string[] names = close > 1 && trimmed[0] == '[' && (close == trimmed.Length - 1 || float.TryParse(trimmed.Substring(close + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) ? trimmed.Substring(1, close - 1).Split('+') : new string[0];
		var keys = new List<KeyCode>();
		foreach (string name in names) {
			KeyCode key;
			if (Enum.TryParse(name.Trim(), true, out key)) keys.Add(key);
		}
		if (names.Length > 0 && keys.Count == names.Length) {
			Input.PressForFrames(Math.Max(1, (int)Math.Round(seconds / Program.FrameTime)), keys.ToArray());
			foreach (KeyCode pressed in keys) {
				string fieldKey = FieldKeyName(pressed);
				if (fieldKey != null && InputField.Focused != null) InputField.Focused.ProcessEvent(Event.KeyboardEvent(fieldKey));
			}
			return;
		}
		foreach (char c in line) {
			if (InputField.Focused != null) InputField.Focused.ProcessEvent(Event.KeyboardEvent(c.ToString()));
		}
		Input.PressForFrame(KeyCode.Return);
		if (InputField.Focused != null) InputField.Focused.ProcessEvent(Event.KeyboardEvent("return"));
	}

	static string FieldKeyName(KeyCode key)
	{
		switch (key) {
			case KeyCode.UpArrow: return "up";
			case KeyCode.DownArrow: return "down";
			case KeyCode.LeftArrow: return "left";
			case KeyCode.RightArrow: return "right";
			case KeyCode.Escape: return "escape";
			case KeyCode.Backspace: return "backspace";
			default: return null;
		}
	}
}
