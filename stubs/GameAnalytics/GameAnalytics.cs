// Stand-in for GameAnalyticsSDK.GameAnalytics (GameAnalytics SDK, not available here): keeps what is sent in lists.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		/// <summary>Each custom id set, in order.</summary>
		public static readonly List<string> CustomIds = new List<string>();

		/// <summary>Each error event sent, in order.</summary>
		public static readonly List<(GAErrorSeverity Severity, string Message)> ErrorEvents = new List<(GAErrorSeverity, string)>();

		public static void SetCustomId(string customId)
		{
			CustomIds.Add(customId);
		}

		public static void NewErrorEvent(GAErrorSeverity severity, string message)
		{
			ErrorEvents.Add((severity, message));
		}
	}
}
