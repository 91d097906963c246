using System;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Declares on an analytics event class which end points it posts to and, optionally, which
	/// filters it needs. An event class without this attribute is not created.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class AnalyticsEventEndPoint : Attribute
	{
		public AnalyticsEventEndPoint(ApplicationAnalyticsEndPoints activatedBy)
			: this(activatedBy, ApplicationAnalyticsEventFilters.None)
		{
		}

		public AnalyticsEventEndPoint(ApplicationAnalyticsEndPoints activatedBy, ApplicationAnalyticsEventFilters eventFilters)
		{
			this.ActivatedBy = activatedBy;
			this.EventFilters = eventFilters;
		}

		/// <summary>
		/// The end points the event is created for.
		/// </summary>
		public ApplicationAnalyticsEndPoints ActivatedBy { get; private set; }

		/// <summary>
		/// The filters of which one must be active; None means the event is always created.
		/// </summary>
		public ApplicationAnalyticsEventFilters EventFilters { get; private set; }
	}
}
