using System;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Reasons why a change to the selected mods cannot be applied, one bit each.
	/// </summary>
	[Flags]
	public enum UIModdingFailureFlags
	{
		None = 0,
		NoConfigurationChange = 1 << 0,
		ConflictWithSelectedStandalone = 1 << 1,
		ConflictWithSelectedConversion = 1 << 2
	}
}
