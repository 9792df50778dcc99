// The keyboard of the start: a typed line goes into the focused input field and ends with Enter;
// a line "[Key]" or "[Key+Key]" presses those KeyCodes for one frame.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Event = UnityEngine.Event;

public static class Keyboard
{
	public static void Type(string line)
	{
		string trimmed = line.Trim();
		KeyCode key;
		string[] names = trimmed.Length > 2 && trimmed[0] == '[' && trimmed[trimmed.Length - 1] == ']' ? trimmed.Substring(1, trimmed.Length - 2).Split('+') : new string[0];
		if (names.Length > 0 && names.All(k => Enum.TryParse(k.Trim(), true, out key))) {
			KeyCode[] keys = names.Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray();
			Input.PressForFrame(keys);
			foreach (KeyCode pressed in keys) {
				string name = FieldKeyName(pressed);
				if (name != null && InputField.Focused != null) InputField.Focused.ProcessEvent(Event.KeyboardEvent(name));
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
