// Stand-in for the game's interop type SquadronInfoWithUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SquadronInfoWithUnits : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int SquadronInfoIndex;

		public Cyrotor.Mercury.Interop.UnitInfo[] UnitInfo;
	}
}
