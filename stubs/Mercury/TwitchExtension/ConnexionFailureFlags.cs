// Stand-in for the game's streaming extension connection failure flags.
using System;

namespace Cyrotor.Mercury.TwitchExtension
{
	[Flags]
	public enum ConnexionFailureFlags
	{
		None = 0,
		ServiceUnavailable = 1,
		UsernameOrPasswordUnknown = 2,
	}
}
