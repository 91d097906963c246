// Stand-in for the game's simulation type BattleUnitState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum BattleUnitState
	{
		Alive = 0,
		Available = 1,
		Dead = 2,
		Deployed = 3,
		Idle = 4,
		InReserve = 5,
		MarkedForDeath = 6,
		Participant = 7,
		Reinforcement = 8,
		Reinforcing = 9,
		Reserved = 10,
	}
}
