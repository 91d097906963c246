/*
 * Flag bits for content accessibility that can be combined.
 */
using System;

namespace Cyrotor.Mercury.DigitalDistribution
{
	[Flags]
	public enum DownloadableContentAccessibility
	{
		None = 0x0,
		Installed = 0x1,
		Subscribed = 0x2,
		Activated = 0x4,
		/// <summary>
		/// 0x7 is Installed, Subscribed and Activated together (0x1 | 0x2 | 0x4); Shared, at 0x8,
		/// is not part of it.
		/// </summary>
		Available = 0x7,
		Shared = 0x8
	}
}
