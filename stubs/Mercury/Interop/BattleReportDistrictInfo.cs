// Stand-in for the game's interop type BattleReportDistrictInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleReportDistrictInfo
	{
		public float FortificationHealth;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;

	}
}
