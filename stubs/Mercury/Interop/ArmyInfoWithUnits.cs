// Stand-in for the game's interop type ArmyInfoWithUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyInfoWithUnits : IInfoWithSimulationEntityGUID
	{
		public int ArmyInfoIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public Cyrotor.Mercury.Interop.UnitInfo[] UnitInfo;
	}
}
