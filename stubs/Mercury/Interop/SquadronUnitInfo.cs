// Stand-in for the game's interop type SquadronUnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SquadronUnitInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGUID;

		public Cyrotor.Mercury.Interop.UnitInfo UnitInfo;

		public Cyrotor.Mercury.Simulation.SquadronState UnitState;
	}
}
