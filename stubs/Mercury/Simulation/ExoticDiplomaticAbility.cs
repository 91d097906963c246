// Stand-in for the game's simulation type ExoticDiplomaticAbility.
using System;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum ExoticDiplomaticAbility
	{
		None = 0,
		WarIsPeace = 1 << 0,
	}
}
