using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the newest Log entry on screen until it expires.
/// </summary>
public class SingleLogView : MonoBehaviour
{
	/// <summary>
	/// The entry on screen now, or null when none is shown.
	/// </summary>
	public static LogEntryData lastEntry;

	[SerializeField] Text text;

	void Update()
	{
		LogEntryData entry = Log.latestEntry;
		lastEntry = entry != null && !entry.IsExpired ? entry : null;

		string shown = lastEntry != null ? lastEntry.Text : string.Empty;
		if (text.text != shown)
		{
			text.text = shown;
		}
	}
}
