// Stand-in for the game's interop type ArmyStealTerritoryActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyStealTerritoryActionInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGuid;

		public int NumberOfTurnsToStealTerritory;

		public int TileIndex;

		public int TurnAtStart;
	}
}
