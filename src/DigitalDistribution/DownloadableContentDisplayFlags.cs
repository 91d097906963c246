/*
 * Display flag bits; None is 0 and each other member uses one bit.
 */
using System;

namespace Cyrotor.Mercury.DigitalDistribution
{
	[Flags]
	public enum DownloadableContentDisplayFlags
	{
		None = 0x0,
		Hidden = 0x1,
		NoStore = 0x2,
		DisplayLockedContent = 0x4
	}
}
