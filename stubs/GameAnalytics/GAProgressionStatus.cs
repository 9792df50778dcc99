// Stand-in for GameAnalyticsSDK.GAProgressionStatus (GameAnalytics SDK, not available here): the status of a progression event.
namespace GameAnalyticsSDK
{
	/// <summary>
	/// Undefined is 0, so an unset status is neither Start nor Fail.
	/// </summary>
	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}
}
