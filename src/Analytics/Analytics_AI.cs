namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// The end point of the AI's analytics. Nothing in the client starts its session; the
	/// application only makes sure it is stopped.
	/// </summary>
	public static class Analytics_AI
	{
		public static bool IsSessionStarted { get; private set; }

		public static void StartAnalyticsSession()
		{
			Analytics_AI.IsSessionStarted = true;
		}

		public static void StopAnalyticsSession()
		{
			Analytics_AI.IsSessionStarted = false;
		}
	}
}
