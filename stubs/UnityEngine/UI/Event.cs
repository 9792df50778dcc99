// Stand-in for UnityEngine.Event (Unity engine, not available here): a key event for InputField.ProcessEvent.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// KeyboardEvent takes one character to type, or a key name: return, enter, backspace, delete, left, right, up,
	/// down, home, end, escape.
	/// </summary>
	public class Event
	{
		static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode> {
			{ "return", KeyCode.Return }, { "enter", KeyCode.Return }, { "backspace", KeyCode.Backspace },
			{ "delete", KeyCode.Delete }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "home", KeyCode.Home },
			{ "end", KeyCode.End }, { "escape", KeyCode.Escape },
		};

		public KeyCode keyCode;
		public char character;

		public static Event KeyboardEvent(string key)
		{
			var e = new Event();
			if (key.Length == 1) e.character = key[0];
			else e.keyCode = keyNames[key.ToLowerInvariant()];
			return e;
		}
	}
}
