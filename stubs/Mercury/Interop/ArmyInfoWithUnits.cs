// Stand-in for the game's interop type ArmyInfoWithUnits.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyInfoWithUnits
	{
		public object ArmyInfoIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public Cyrotor.Mercury.Interop.UnitInfo[] UnitInfo;

	}
}
