// Stand-in for GameAnalyticsSDK.GAGender (GameAnalytics SDK, not available here): a player's gender for analytics.
namespace GameAnalyticsSDK
{
	/// <summary>
	/// Undefined is 0, so an unset GAGender is Undefined.
	/// </summary>
	public enum GAGender
	{
		Undefined,
		male,
		female
	}
}
