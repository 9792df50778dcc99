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
