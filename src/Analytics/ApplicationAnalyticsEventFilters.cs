using System;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Which builds or runs an analytics event is meant for. An event that declares filters is
	/// created only when one of them is active; the build's accessibility and the command line
	/// ("--forceanalytics ai", "autotest") activate them.
	/// </summary>
	[Flags]
	public enum ApplicationAnalyticsEventFilters
	{
		None = 0,

		Alpha = 1 << 0,

		Beta = 1 << 1,

		Full = 1 << 2,

		AI = 1 << 3,

		AutoTests = 1 << 4
	}
}
