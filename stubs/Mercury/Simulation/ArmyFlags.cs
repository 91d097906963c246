// Stand-in for the game's simulation type ArmyFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum ArmyFlags
	{
		None = 0,
		AIPlayer = 1 << 0,
		Encampment = 1 << 1,
		HasBeenEmbarkedOrDebarked = 1 << 2,
		Invalid = 1 << 3,
		IsPeaceful = 1 << 4,
		NavalMovement = 1 << 5,
		NavalTransportArmy = 1 << 6,
		Peaceful = 1 << 7,
		Standard = 1 << 8,
		Violent = 1 << 9,
		IsOnBoard = 1 << 10,
		IsPillaged = 1 << 11,
		EvacuationAllowed = 1 << 12,
	}
}
