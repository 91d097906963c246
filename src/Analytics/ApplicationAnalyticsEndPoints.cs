using System;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Where analytics events are sent: the internal end point (the team's own builds) or the public
	/// one. The Prism names are the same end points as the events that post through the content
	/// builder name them.
	/// </summary>
	[Flags]
	public enum ApplicationAnalyticsEndPoints
	{
		None = 0,

		Internal = 1 << 0,

		Public = 1 << 1,

		/// <summary>
		/// Same as <see cref="Public"/>.
		/// </summary>
		Prism = Public,

		/// <summary>
		/// Same as <see cref="Internal"/>.
		/// </summary>
		PrismInternal = Internal
	}
}
