/*
 * Failure bits that can combine, e.g. 0x3 sets both.
 */
using System;

namespace Cyrotor.Mercury.PlayerProfile
{
	[Flags]
	public enum ConnexionFailureFlags
	{
		None = 0x0,
		ServiceUnavailable = 0x1,
		UsernameOrPasswordUnknown = 0x2
	}
}
