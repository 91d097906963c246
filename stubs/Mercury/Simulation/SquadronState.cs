// Stand-in for the game's simulation type SquadronState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum SquadronState
	{
		Donated = 0,
		Idle = 1,
		InSquadron = 2,
		Inside = 3,
		OnStandbyInAnySquadron = 4,
		OnStandbyInSquadron = 5,
		Patrol = 6,
		Patrolling = 7,
		PendingStrike = 8,
	}
}
