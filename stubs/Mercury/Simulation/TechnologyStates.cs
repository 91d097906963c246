// Stand-in for the game's simulation type TechnologyStates.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum TechnologyStates
	{
		AlreadyUnlocked = 0,
		Available = 1,
		Completed = 2,
		Locked = 3,
		LockedByEra = 4,
		LockedByTechnology = 5,
		Researched = 6,
		Unknown = 7,
		Unknown_BigClue = 8,
		Unlocked = Available,
	}
}
