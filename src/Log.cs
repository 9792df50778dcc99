using System.Collections.Generic;

/// <summary>
/// The game's message log: what the whale thinks (typed lines), errors, info, creatures' chat and
/// tutorial quests. Every entry is kept for the log panel; the newest is shown on screen until it
/// expires.
/// </summary>
public static class Log
{
	static readonly List<LogEntryData> entries = new List<LogEntryData>();

	/// <summary>
	/// Every entry added, oldest first.
	/// </summary>
	public static IList<LogEntryData> Entries { get { return entries; } }

	/// <summary>
	/// The newest entry, expired or not; null before the first entry.
	/// </summary>
	public static LogEntryData latestEntry { get { return entries.Count == 0 ? null : entries[entries.Count - 1]; } }

	/// <summary>
	/// A duration above zero expires the entry after that many seconds; zero or less keeps it until
	/// Expire is called.
	/// </summary>
	public static LogEntryData AddEntry(LogEntryType type, string text, float duration = 0f)
	{
		return AddEntry(new LogEntryData(type, text), duration);
	}

	public static LogEntryData AddEntry(LogEntryData entry, float duration)
	{
		entry.Begin(duration);
		entries.Add(entry);
		return entry;
	}
}
