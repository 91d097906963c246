/*
 * Option flags; Rehost is bit 0x1, and None means no option is set.
 */
using System;

namespace Cyrotor.Mercury.Game
{
	[Flags]
	public enum GameClientStateOptions
	{
		None = 0x0,
		Rehost = 0x1
	}
}
