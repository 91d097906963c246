namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// An analytics event for the public end point: it fills a content builder from
	/// <see cref="Analytics_Public.AllocatePrismDataBuilder"/> and posts it under its name,
	/// identifier, scope and revision.
	/// </summary>
	public abstract class PrismAnalyticsEvent : AnalyticsEvent
	{
		public abstract string EventName { get; }

		public abstract PublicAnalyticEventId EventId { get; }

		public abstract EventScope Scope { get; }

		/// <summary>
		/// Sends the content to the public end point.
		/// </summary>
		protected void PostMessage(PrismContentBuilder content)
		{
			Analytics_Public.PostMessage(this.EventName, this.EventId, this.Scope, this.Revision, content);
		}
	}
}
