namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// One message that an analytics end point was given: the event's name, identifier, scope and
	/// revision, and its content as JSON.
	/// </summary>
	public struct AnalyticsMessage
	{
		public string EventName;

		public PublicAnalyticEventId EventId;

		public EventScope Scope;

		public int Revision;

		public string Content;

		public override string ToString()
		{
			return string.Format("{0} r{1}: {2}", this.EventName, this.Revision, this.Content);
		}
	}
}
