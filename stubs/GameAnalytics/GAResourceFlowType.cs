// Stand-in for GameAnalyticsSDK.GAResourceFlowType (GameAnalytics SDK, not available here): whether a resource event gains or spends.
namespace GameAnalyticsSDK
{
	/// <summary>
	/// Undefined is 0, so an unset flow type is neither Source nor Sink.
	/// </summary>
	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}
}
