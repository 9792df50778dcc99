// Stand-in for GameAnalyticsSDK.GAErrorSeverity (GameAnalytics SDK, not available here): the severity of an error event.
namespace GameAnalyticsSDK
{
	/// <summary>
	/// Undefined is 0, so an unset severity is Undefined rather than Debug.
	/// </summary>
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}
