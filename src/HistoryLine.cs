using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the ExpandableHistoryArea. The area sets the fields, then UpdateAllTexts shows every
/// line: collapsed lines are hidden, the others stacked by LineIndex and faded by their distance
/// from globalLineCenter (the highlit line).
/// </summary>
public class HistoryLine : MonoBehaviour
{
	/// <summary>
	/// LineIndex of the line shown in the centre; int.MaxValue while none is.
	/// </summary>
	public static int globalLineCenter = int.MaxValue;

	static readonly List<HistoryLine> allLines = new List<HistoryLine>();

	[SerializeField] Text text;
	[SerializeField] float lineHeight = 20f;
	[SerializeField] int fadeLines = 8;
	[SerializeField] Color normalColor = Color.white;
	[SerializeField] Color highlitColor = Color.yellow;
	[SerializeField] Color queuedColor = Color.grey;

	public bool expanded;
	public int LineIndex { get; set; }
	public bool Highlit { get; set; }
	/// <summary>
	/// 0 for the running function, above 0 for functions waiting in the queue, below 0 for ones
	/// already run.
	/// </summary>
	public int QueuePosition { get; set; }
	public string PreString { get; set; }

	string _text;
	public string Text
	{
		get
		{
			return _text;
		}
		set
		{
			_text = value;
			// Lines are listed when first given text, since the area builds them from an inactive
			// prefab whose Awake has not run.
			if (!allLines.Contains(this))
			{
				allLines.Add(this);
			}
		}
	}

	public static void UpdateAllTexts()
	{
		allLines.RemoveAll(line => line == null);
		foreach (HistoryLine line in allLines)
		{
			line.UpdateText();
		}
	}

	void UpdateText()
	{
		gameObject.SetActive(expanded);
		if (!expanded)
		{
			return;
		}

		text.text = PreString + _text;

		Vector3 position = transform.localPosition;
		position.y = -LineIndex * lineHeight;
		transform.localPosition = position;

		Color color = Highlit ? highlitColor : QueuePosition > 0 ? queuedColor : normalColor;
		if (globalLineCenter != int.MaxValue)
		{
			color.a *= Mathf.Clamp01(1f - Mathf.Abs(LineIndex - globalLineCenter) / (float)fadeLines);
		}
		text.color = color;
	}

	void OnDestroy()
	{
		allLines.Remove(this);
	}
}
