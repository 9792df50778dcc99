using UnityEngine;

/// <summary>
/// One message of the Log, with its type and how long it stays shown.
/// </summary>
public class LogEntryData
{
	public LogEntryType Type { get; private set; }
	public string Text { get; private set; }
	/// <summary>
	/// Seconds it stays shown once added; zero or less means until Expire is called.
	/// </summary>
	public float Duration { get; private set; }

	float timeAdded;
	bool expired;

	public LogEntryData(LogEntryType type, string text)
	{
		Type = type;
		Text = text;
	}

	public bool IsExpired
	{
		get { return expired || (Duration > 0f && Time.time >= timeAdded + Duration); }
	}

	public void Expire()
	{
		expired = true;
	}

	/// <summary>
	/// Called by Log when the entry is added; the duration counts from then.
	/// </summary>
	internal void Begin(float duration)
	{
		Duration = duration;
		timeAdded = Time.time;
	}
}
