// Stand-in for the game's simulation type TechnologyStates.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum TechnologyStates
	{
		AlreadyUnlocked = 0,
		Available = 1,
		Locked = 2,
		Researched = 3,
		Unknown = 4,
		Unlocked = 5,
	}
}
