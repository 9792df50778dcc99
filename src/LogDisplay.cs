using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The log panel (LOG): lists the newest Log entries, oldest first, the whale's own typed lines
/// marked with "> ". Fades in and out as CanvasGroupDisplay does.
/// </summary>
public class LogDisplay : MonoBehaviour
{
	[SerializeField] Text text;
	[SerializeField] int maxLines = 20;

	bool _expanded = true;
	int shownCount = -1;

	public bool Expanded
	{
		get
		{
			return _expanded;
		}
		set
		{
			if (value != _expanded)
			{
				_expanded = value;
				GetComponent<CanvasGroup>().DOFade(_expanded ? 1 : 0, 1.2f);
			}
		}
	}

	void Update()
	{
		if (Log.Entries.Count == shownCount)
		{
			return;
		}
		shownCount = Log.Entries.Count;

		StringBuilder builder = new StringBuilder();
		for (int i = Mathf.Max(0, shownCount - maxLines); i < shownCount; i++)
		{
			LogEntryData entry = Log.Entries[i];
			if (entry.Type == LogEntryType.think)
			{
				builder.Append("> ");
			}
			builder.Append(entry.Text);
			if (i < shownCount - 1)
			{
				builder.Append('\n');
			}
		}
		text.text = builder.ToString();
	}
}
