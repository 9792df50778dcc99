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
