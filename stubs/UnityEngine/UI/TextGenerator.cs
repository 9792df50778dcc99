// Stand-in for UnityEngine.TextGenerator (Unity engine, not available here): lays text out with a fixed character width.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each character is fontSize * 0.6 wide and each line fontSize * lineSpacing high; lines break at '\n' and, when
	/// the horizontal overflow is Wrap, at the last space before the extents' width. Positions are relative to the
	/// pivot, y up. One extra character entry marks the end of the text (so characterCount is length + 1).
	/// </summary>
	public class TextGenerator
	{
		public readonly List<UICharInfo> characters = new List<UICharInfo>();
		public readonly List<UILineInfo> lines = new List<UILineInfo>();

		public int characterCount {
			get { return characters.Count; }
		}

		public bool Populate(string str, TextGenerationSettings settings)
		{
			characters.Clear();
			lines.Clear();
			float width = settings.fontSize * 0.6f;
			float height = settings.fontSize * settings.lineSpacing;
			Vector2 extents = settings.generationExtents;

			var starts = new List<int> { 0 };
			int lastSpace = -1;
			for (int i = 0; i < str.Length; i++) {
				int start = starts[starts.Count - 1];
				if (str[i] == '\n') {
					starts.Add(i + 1);
					lastSpace = -1;
					continue;
				}
				if (settings.horizontalOverflow == HorizontalWrapMode.Wrap && i > start && str[i] != ' ' && (i - start + 1) * width > extents.x) {
					starts.Add(lastSpace >= start ? lastSpace + 1 : i);
					lastSpace = -1;
				}
				if (str[i] == ' ') lastSpace = i;
			}

			int column = (int)settings.textAnchor % 3, row = (int)settings.textAnchor / 3;
			float left = -settings.pivot.x * extents.x;
			float top = (1 - settings.pivot.y) * extents.y - (extents.y - starts.Count * height) * row * 0.5f;
			for (int l = 0; l < starts.Count; l++) {
				int start = starts[l];
				int next = l + 1 < starts.Count ? starts[l + 1] : str.Length;
				int shown = next > start && str[next - 1] == '\n' ? next - start - 1 : next - start;
				float x = left + (extents.x - shown * width) * column * 0.5f;
				float y = top - l * height;
				lines.Add(new UILineInfo { startCharIdx = start, height = height });
				int end = l + 1 < starts.Count ? next : str.Length + 1;
				for (int i = start; i < end; i++) {
					characters.Add(new UICharInfo { cursorPos = new Vector2(x + (i - start) * width, y) });
				}
			}
			return true;
		}
	}
}
