namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// The identifiers of the events sent to the public end point.
	/// </summary>
	public enum PublicAnalyticEventId
	{
		None = 0,

		STANDARD_SESSION_GAME_STARTED,

		STANDARD_SESSION_GAME_SETTINGS,

		STANDARD_SESSION_GAME_ENDED
	}
}
