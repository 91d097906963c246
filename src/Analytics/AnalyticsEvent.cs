using System;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Base of every analytics event. The application creates one instance of each concrete event
	/// class whose end point is active, calls <see cref="Initialize"/> (where the event hooks the
	/// game events it reports), and <see cref="Release"/> when analytics stop.
	/// </summary>
	public abstract class AnalyticsEvent
	{
		/// <summary>
		/// The revision of an event's data layout, sent with each of its messages so that the
		/// receiving end can tell layouts apart. An event without it is at revision 0.
		/// </summary>
		[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
		public class EventRevision : Attribute
		{
			public EventRevision(int revision)
			{
				this.Revision = revision;
			}

			public int Revision { get; private set; }
		}

		/// <summary>
		/// The event's revision, read from its <see cref="EventRevision"/> attribute.
		/// </summary>
		public int Revision
		{
			get
			{
				EventRevision revision = Attribute.GetCustomAttribute(this.GetType(), typeof(EventRevision), false) as EventRevision;
				return revision != null ? revision.Revision : 0;
			}
		}

		/// <summary>
		/// Hooks the game events the event reports.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Unhooks everything <see cref="Initialize"/> hooked.
		/// </summary>
		public virtual void Release()
		{
		}
	}
}
