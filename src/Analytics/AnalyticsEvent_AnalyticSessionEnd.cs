namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Posts the end of the current game session to the public end point when analytics stop.
	/// </summary>
	[AnalyticsEventEndPoint(ApplicationAnalyticsEndPoints.Prism)]
	[AnalyticsEvent.EventRevision(1)]
	public class AnalyticsEvent_AnalyticSessionEnd : PrismAnalyticsEvent
	{
		private static AnalyticsEvent_AnalyticSessionEnd instance;

		public override string EventName
		{
			get
			{
				return "GameSessionEnded";
			}
		}

		public override PublicAnalyticEventId EventId { get { return PublicAnalyticEventId.STANDARD_SESSION_GAME_ENDED; } }

		public override EventScope Scope { get { return EventScope.Session; } }

		/// <summary>
		/// Posts the end of the game session that is running, if any, and ends it. Does nothing when
		/// no game session was started or this event was not created.
		/// </summary>
		public static void SendGameSessionEnd()
		{
			if (AnalyticsEvent_AnalyticSessionEnd.instance == null || string.IsNullOrEmpty(Analytics_Public.GameSessionId))
			{
				return;
			}

			PrismContentBuilder prismDataBuilder = Analytics_Public.AllocatePrismDataBuilder();
			prismDataBuilder.Add("game_session_id", Analytics_Public.GameSessionId);
			AnalyticsEvent_AnalyticSessionEnd.instance.PostMessage(prismDataBuilder);
			Analytics_Public.EndGameSession();
		}

		public override void Initialize()
		{
			base.Initialize();
			AnalyticsEvent_AnalyticSessionEnd.instance = this;
		}
	}
}
